using UnityEngine;

/// <summary>
/// A textured quad drawn by its renderer's material: Size is its size in world units before its
/// own Scale, and Color tints it.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class CustomSprite : MonoBehaviour
{
    [SerializeField]
    private Vector2 _size = new Vector2(100, 100);
    [SerializeField]
    private Vector2 _scale = Vector2.one;
    [SerializeField]
    private Color _color = Color.white;

    public Vector2 Size
    {
        get { return _size; }
        set { _size = value; }
    }

    public Vector2 Scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public Color Color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Material material
    {
        get { return renderer.sharedMaterial; }
        set { renderer.sharedMaterial = value; }
    }
}
