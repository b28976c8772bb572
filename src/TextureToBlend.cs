using UnityEngine;

/// <summary>
/// One layer of a blend: a texture and the colour that tints it (white leaves it as it is).
/// </summary>
public class TextureToBlend
{
    private Texture2D _tintedTexture;

    public TextureToBlend(Texture texture) : this(texture, Color.white)
    {
    }

    public TextureToBlend(Texture texture, Color color)
    {
        Texture = texture;
        Color = color;
    }

    public Texture Texture { get; private set; }
    public Color Color { get; private set; }

    /// <summary>
    /// The layer as it is drawn: every pixel of the texture multiplied by the colour, made on first
    /// use. A white tint, or a texture without readable pixels, gives the texture itself.
    /// </summary>
    public Texture BlendingTexture
    {
        get
        {
            Texture2D source = Texture as Texture2D;
            if (Color == Color.white || source == null)
            {
                return Texture;
            }
            if (_tintedTexture == null)
            {
                Color[] pixels = source.GetPixels();
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] *= Color;
                }
                _tintedTexture = TextureFactory.Create(source.width, source.height, TextureFormat.ARGB32);
                _tintedTexture.SetPixels(pixels);
                _tintedTexture.Apply();
            }
            return _tintedTexture;
        }
    }
}
