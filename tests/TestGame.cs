using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the tests share: the engine reset, a fresh data folder with the shipped expansion unpacked,
/// the content loaded through AppModel.AppInit, and the scene's serialized fields set by name.
/// </summary>
public static class TestGame
{
    private const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

    private class NullLoader : ILoader
    {
        public float intervalProgress { get; set; }
        public void IncrementInterval() { }
        public void Reset() { }
    }

    public static AppModel Load(bool freshData = true)
    {
        EngineLoop.Reset();
        if (freshData)
        {
            string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "Expansion"), data);
            Application.persistentDataPath = data;
        }
        IEnumerator init = AppModel.Instance.AppInit(new NullLoader());
        while (init.MoveNext())
        {
        }
        return AppModel.Instance;
    }

    private static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    /// <summary>An inactive object whose fields are set before Awake, as a scene loads it.</summary>
    public static T Create<T>(params object[] fieldsAndValues) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            Set(component, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
        }
        go.SetActive(true);
        return component;
    }

    public static void Set(object target, string field, object value)
    {
        FieldInfo info = null;
        for (Type t = target as Type ?? target.GetType(); info == null; t = t.BaseType)
        {
            info = t.GetField(field, AnyField);
        }
        info.SetValue(target is Type ? null : target, value);
    }

    public static T Get<T>(object target, string field)
    {
        FieldInfo info = null;
        for (Type t = target as Type ?? target.GetType(); info == null; t = t.BaseType)
        {
            info = t.GetField(field, AnyField);
        }
        return (T)info.GetValue(target is Type ? null : target);
    }
}
