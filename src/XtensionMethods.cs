using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Extension methods that the game's files call on collections, dictionaries, textures and scene
/// objects.
/// </summary>
public static class XtensionMethods
{
    /// <summary>
    /// True when the key is there and holds a T; value is then that T, otherwise its default.
    /// </summary>
    public static bool TryGetValue<T>(this Dictionary<string, object> dictionary, string key, out T value)
    {
        object item;
        if (dictionary.TryGetValue(key, out item) && item is T)
        {
            value = (T)item;
            return true;
        }
        value = default(T);
        return false;
    }

    /// <summary>
    /// Runs the action on every item. With allowNull a null sequence does nothing (such as the
    /// wizard's decorations before the first one is added); otherwise it throws.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action, bool allowNull = false)
    {
        if (items == null && allowNull)
        {
            return;
        }
        foreach (T item in items)
        {
            action(item);
        }
    }

    public static Vector2 GetSize(this Texture texture)
    {
        return new Vector2(texture.width, texture.height);
    }

    /// <summary>
    /// Puts the component's object under parent. With keepLocalTransform the object keeps its local
    /// position, rotation and scale, so it sits at its own offset from the parent (a prefab made at
    /// the origin lands on the parent); otherwise it keeps its place in the world.
    /// </summary>
    public static void SetParent(this Component component, Component parent, bool keepLocalTransform = true)
    {
        Transform transform = component.transform;
        Vector3 position = transform.localPosition;
        Quaternion rotation = transform.localRotation;
        Vector3 scale = transform.localScale;
        transform.parent = parent.transform;
        if (keepLocalTransform)
        {
            transform.localPosition = position;
            transform.localRotation = rotation;
            transform.localScale = scale;
        }
    }

    /// <summary>
    /// Destroys the component's whole object.
    /// </summary>
    public static void Destroy(this Component component)
    {
        Object.Destroy(component.gameObject);
    }

    /// <summary>
    /// Shows or hides every renderer of the object and its children, inactive ones included.
    /// </summary>
    public static void SetAllRenderersVisibility(this GameObject gameObject, bool visible)
    {
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
        {
            renderer.enabled = visible;
        }
    }

    public static void SetAllExChildAlpha(this GameObject gameObject, float alpha)
    {
        Utilities.SetAllExChildAlpha(gameObject, alpha);
    }

    public static void SetAllCustomSpriteChildAlpha(this GameObject gameObject, float alpha)
    {
        Utilities.SetAllCustomSpriteChildAlpha(gameObject, alpha);
    }

    public static Vector3 AlignPosition(this GameObject gameObject, AlignHorizontal horizontal, AlignVertical vertical)
    {
        return Utilities.AlignPosition(gameObject, horizontal, vertical);
    }

    public static void SetSprite(this exSprite sprite, string name)
    {
        sprite.SetSprite(sprite.atlas, name);
    }

    /// <summary>
    /// Shows the atlas element of that name; an atlas that is not loaded (null) selects none.
    /// </summary>
    public static void SetSprite(this exSprite sprite, exAtlas atlas, string name)
    {
        sprite.atlas = atlas;
        sprite.index = atlas != null ? atlas.GetIndexByName(name) : -1;
    }

    public static void SetWrappedText(this exSpriteFont font, string text, float width)
    {
        font.text = Utilities.WrappedText(text, width, font);
    }

    public static void SetClippedText(this exSpriteFont font, string text, float width)
    {
        font.text = Utilities.ClippedText(text, width, font);
    }
}
