using System.IO;
using UnityEngine;

/// <summary>
/// Where the game's files are: the save, the app state and the generated textures under the data
/// folder, the unpacked expansion under AppDataPath + "Storefront1.0/", and text and textures from
/// Resources.
/// </summary>
public static class DiskTools
{
    /// <summary>
    /// The data folder, ending with a separator.
    /// </summary>
    public static string AppDataPath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    public static string SaveDataPath
    {
        get { return AppDataPath + "SaveData.plist"; }
    }

    public static string AppStatePath
    {
        get { return AppDataPath + "AppState.plist"; }
    }

    public static string GeneratedContentDirectory
    {
        get { return AppDataPath + "GeneratedContent/"; }
    }

    private static string ExpansionPath
    {
        get { return AppDataPath + "Storefront1.0/"; }
    }

    public static void Init()
    {
        Directory.CreateDirectory(GeneratedContentDirectory);
    }

    /// <summary>
    /// The text of a Resources text asset, or null when there is none.
    /// </summary>
    public static string LoadTextFileFromResources(string name)
    {
        TextAsset asset = Resources.Load(name) as TextAsset;
        return asset == null ? null : asset.text;
    }

    public static string LoadTextFromExpansion(string name)
    {
        return File.ReadAllText(ExpansionPath + name);
    }

    public static Texture2D LoadTextureFromResources(string name)
    {
        return Resources.Load(name) as Texture2D;
    }

    public static Texture2D LoadTextureFromExpansion(string name)
    {
        return LoadTextureFromFile(ExpansionPath + name);
    }

    public static Texture2D LoadTextureFromFileSystem(string name)
    {
        return LoadTextureFromFile(GeneratedContentDirectory + name);
    }

    /// <summary>
    /// Writes the texture as GeneratedContentDirectory + name + ".png".
    /// </summary>
    public static void SaveTextureToFile(Texture2D texture, string name)
    {
        string path = GeneratedContentDirectory + name + ".png";
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }

    // A missing file gives null, as the callers expect of a texture that is not there.
    private static Texture2D LoadTextureFromFile(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        return texture;
    }
}
