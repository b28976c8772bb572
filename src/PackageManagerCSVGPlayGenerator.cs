/*
 * Writes a packages.csv file with one quoted row per purchasable package, under a fixed header of
 * store product columns. GenerateCSV opens the writer and resets the shared static state.
 * ProcessPackage then filters each package and emits its seven fields through Write and WriteLine,
 * which handle comma placement. Write and WriteLine use _writer, so they work only inside
 * GenerateCSV's using block.
 */
using System.Collections.Generic;
using System.IO;
using Fashion;
using UnityEngine;

public static class PackageManagerCSVGPlayGenerator
{
    private static StreamWriter _writer;
    private static HashSet<string> _productIds;
    /// <summary>
    /// True until the first field of a row is written, so Write knows whether to prefix a comma.
    /// </summary>
    private static bool _firstItemOnLine = true;

    internal static void GenerateCSV(Dictionary<string, Package> packages)
    {
        Debug.LogWarning("Generating package CSV, comment me out if dont need");
        using (_writer = File.CreateText("packages.csv"))
        {
            _firstItemOnLine = true;
            _productIds = new HashSet<string>();
            _writer.WriteLine(
                              "\"Product ID\",\"Published State\",\"Purchase Type\",\"Auto Translate\",\"Locale; Title; Description\",\"Auto Fill Prices\",\"Price\"");
            foreach (var package in packages.Values)
            {
                ProcessPackage(package);
            }
        }
    }

    private static void ProcessPackage(Package package)
    {
        // A package with ProductID 0 is not written.
        if (package.ProductID == 0)
        {
            return;
        }
        // This changes the package object itself, not only the CSV output.
        if (package.PremiumPrice == 0)
        {
            package.PremiumPrice = 1;
            Debug.LogWarning("Package with price 0, setting it 1, package name " + package.Name);
        }
        var id = package.StoreProductID;

        // Store IDs already written are logged and skipped, so each ID appears at most once.
        if (_productIds.Contains(id))
        {
            Debug.LogError(id + " this id already exists!");
            return;
        }
        _productIds.Add(id);

        Write(id);
        Write("published");
        Write("managed_by_android");
        Write("false");
        Write(string.Format("en_US; {0}; {0}", package.Name));
        Write("true");
        // The price is scaled by a million, so a price of 2 writes 2000000.
        Write(string.Format("{0}", package.PremiumPrice*1e6));
        WriteLine();
    }

    private static void Write(string text)
    {
        if (_firstItemOnLine)
        {
            _writer.Write(string.Format("\"{0}\"", text));
        }
        else
        {
            _writer.Write(string.Format(",\"{0}\"", text));
        }
        _firstItemOnLine = false;
    }

    private static void WriteLine()
    {
        _firstItemOnLine = true;
        _writer.WriteLine();
    }
}
