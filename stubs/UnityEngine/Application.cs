// Stand-in for the Unity engine's application services: Application, Time, Screen, Input, Debug, Resources, SystemInfo, Handheld, WWW.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        private static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "PersistentData");

        // Never the editor here: the editor-only branches stay shut.
        public static bool isEditor { get { return false; } }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        // Set by the host; the folder exists whenever it is read, as on a device.
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }

        // What the code asked of the application, for the host to act on.
        public static string loadedLevelRequested;
        public static bool quitRequested;

        public static void LoadLevel(string name)
        {
            // Only records the name. Unity would load the scene and destroy the current objects,
            // so here the host must read loadedLevelRequested and act on it.
            loadedLevelRequested = name;
        }

        public static void Quit()
        {
            // Only sets the flag, where Unity would close the player.
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Prints the address instead of opening it as Unity does.
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Time
    {
        private static Stopwatch _clock = Stopwatch.StartNew();
        private static double _time;

        public static float deltaTime { get; private set; }
        public static float time { get { return (float)_time; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float unscaledDeltaTime)
        {
            deltaTime = unscaledDeltaTime * timeScale;
            _time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            _clock.Restart();
            _time = 0;
            deltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768, where Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        public static int sleepTimeout { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        F3 = 284
    }

    public struct Touch
    {
        public Vector2 position { get; }
    }

    // No touches, buttons or keys: the host feeds no input.
    public static class Input
    {
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
    }

    public static class Debug
    {
        // Counted for the tests' "nothing went wrong" checks.
        public static int ExceptionCount;
        public static int ErrorCount;

        /// <summary>
        /// Always false, where Unity reports whether the build is a development build.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            ErrorCount++;
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            ExceptionCount++;
            Console.WriteLine("Exception: " + exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public class TextAsset : Object
    {
        private byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text { get { return new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true).ReadToEnd(); } }
    }

    // Assets from the Resources folder beside the binaries, named by their path without the
    // extension; PNG images load as textures, other files as text assets.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Unlike Unity, T does not choose the file. The first file with the right name is
            // loaded and then cast, so a name shared by a PNG and a text file can give null for
            // the type that was asked for.
            return Load(path) as T;
        }

        public static Object Load(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full))
                {
                    continue;
                }
                byte[] data = File.ReadAllBytes(file);
                if (Path.GetExtension(file).ToLowerInvariant() != ".png")
                {
                    return new TextAsset(data);
                }
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(data);
                return texture;
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Desktop OS " + Environment.OSVersion.Version; } }
        public static string deviceModel { get { return "Desktop PC"; } }
    }

    public enum FullScreenMovieControlMode
    {
        Hidden
    }

    public static class Handheld
    {
        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
        }
    }

    // No network: a request ends at once with an error, unless it names a local file.
    public class WWW
    {
        public WWW(string url)
        {
            bytes = new byte[0];
            if (!url.StartsWith("file://"))
            {
                error = "No network: " + url;
            }
            else if (!File.Exists(new Uri(url).LocalPath))
            {
                error = "Couldn't open file " + new Uri(url).LocalPath;
            }
            else
            {
                bytes = File.ReadAllBytes(new Uri(url).LocalPath);
            }
        }

        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return new TextAsset(bytes).text; } }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
