// Stand-in for the host program (the engine's player) of the loader scene: it installs the expansion
// archive as a store would, builds the loader scene's objects, runs frames until the code asks for a
// level or to quit, and ends as the engine ends. Usage: Player [persistent data folder]
using System;
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public static class Program
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static int Main(string[] args)
    {
        if (args.Length > 0)
        {
            Application.persistentDataPath = Path.GetFullPath(args[0]);
        }
        string archive = (string)typeof(LoaderScreen)
            .GetMethod("GetExpansionFileName", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        if (!File.Exists(archive))
        {
            new FastZip().CreateZip(archive, Path.Combine(AppContext.BaseDirectory, "Expansion"), true, null);
        }

        // The loader scene, built inactive so that its serialized fields are set before Awake, as
        // the engine loads a scene: the screen and the objects its fields name.
        scene = new GameObject("LoaderScene");
        scene.SetActive(false);
        LoaderScreen screen = Add<LoaderScreen>("LoaderScreen");
        Loader loader = Add<Loader>("Loader");
        Set(loader, "_intervals", new[] { 0.2f, 1f });
        Set(loader, "_loadPics", new[] { Add<Transform>("LoadPic").gameObject });
        Set(loader, "_progressbarFill", Add<exSprite>("ProgressbarFill"));
        Set(screen, "_loaderScreen", loader);
        Set(screen, "_fillBarMask", Add<exSprite>("FillBarMask"));
        Set(screen, "_fillBar", Add<Transform>("FillBar"));
        // A prefab is an asset, not a scene object: it is kept apart and inactive, so it never wakes.
        GameObject assets = new GameObject("Assets");
        assets.SetActive(false);
        Set(screen, "_warningPopupPrefab", Add<BasicPopup>("WarningPopup", assets));
        Set(screen, "_renderer", Add<PreviewsRenderer>("PreviewsRenderer"));
        scene.SetActive(true);

        while (Application.loadedLevelRequested == null && !Application.quitRequested)
        {
            EngineLoop.RunFrame();
        }
        Console.WriteLine(Application.quitRequested
            ? "The application asked to quit."
            : "The level \"" + Application.loadedLevelRequested + "\" was asked for.");
        EngineLoop.Quit();
        return 0;
    }

    private static GameObject scene;

    private static T Add<T>(string name, GameObject parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = (parent ?? scene).transform;
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, Fields).SetValue(target, value);
    }
}
