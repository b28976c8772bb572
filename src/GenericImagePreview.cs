using UnityEngine;

/// <summary>
/// A sprite that shows a GenericImage, sized by ScaleType. It loads its own copy of the image and
/// frees that copy's texture when the image changes or the preview is destroyed.
/// </summary>
public class GenericImagePreview : CustomSprite
{
    private GenericImage _image;
    private PreviewScaleTypeEnum _scaleType;
    /// <summary>
    /// The size set in the prefab: the box that ScaleToFit fits the image into.
    /// </summary>
    private Vector2 _bounds;

    public GenericImage Image
    {
        get { return _image; }
        set
        {
            if (_image != null)
            {
                _image.DestroyCachedTexture();
            }
            // A copy, so freeing its texture leaves other users of the same image alone.
            _image = value == null ? null : value.Clone();
            // renderer.material is this preview's own material, not the prefab's shared one.
            renderer.material.mainTexture = _image == null ? null : _image.GetTexture();
            UpdateSize();
        }
    }

    public PreviewScaleTypeEnum ScaleType
    {
        get { return _scaleType; }
        set
        {
            _scaleType = value;
            UpdateSize();
        }
    }

    public float Alpha
    {
        get { return Color.a; }
        set
        {
            Color color = Color;
            color.a = value;
            Color = color;
        }
    }

    private void Awake()
    {
        _bounds = Size;
    }

    private void OnDestroy()
    {
        if (_image != null)
        {
            _image.DestroyCachedTexture();
        }
    }

    /// <summary>
    /// NoScale keeps the prefab's size; GlobalTextureScale uses the texture's pixel size at the
    /// global texture scale; ScaleToFit fits the texture into the prefab's size, keeping its ratio.
    /// </summary>
    private void UpdateSize()
    {
        Texture2D texture = _image == null ? null : _image.GetTexture();
        if (texture == null)
        {
            return;
        }
        Vector2 textureSize = texture.GetSize();
        switch (_scaleType)
        {
            case PreviewScaleTypeEnum.NoScale:
                Size = _bounds;
                break;
            case PreviewScaleTypeEnum.GlobalTextureScale:
                Size = textureSize * GlobalVars.GlobalTextureScale;
                break;
            case PreviewScaleTypeEnum.ScaleToFit:
                Size = TextureTools.GetSizeInBounds(textureSize, _bounds, true);
                break;
        }
    }
}
