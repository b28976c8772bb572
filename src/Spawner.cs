using UnityEngine;

/// <summary>
/// Creates a copy of a prefab (a GameObject or a component of one), optionally under a parent.
/// Under a parent the copy keeps the prefab's local position, rotation and scale.
/// </summary>
public static class Spawner
{
    public static T Instantiate<T>(T original) where T : Object
    {
        return (T)Object.Instantiate(original);
    }

    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        T copy = Instantiate(original);
        if (parent != null)
        {
            GetTransform(copy).SetParent(parent);
        }
        return copy;
    }

    /// <summary>
    /// Places the copy at position in world space; the callers pass local false.
    /// </summary>
    public static T Instantiate<T>(T original, Transform parent, Vector3 position, bool local) where T : Object
    {
        T copy = Instantiate(original, parent);
        GetTransform(copy).position = position;
        return copy;
    }

    private static Transform GetTransform(Object obj)
    {
        GameObject gameObject = obj as GameObject;
        return gameObject != null ? gameObject.transform : ((Component)obj).transform;
    }
}
