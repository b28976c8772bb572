using UnityEngine;

/// <summary>
/// Makes the textures that the code draws into or reads pixels into: no mipmaps, clamped edges.
/// </summary>
public static class TextureFactory
{
    public static Texture2D Create(int width, int height, TextureFormat format)
    {
        Texture2D texture = new Texture2D(width, height, format, false);
        texture.wrapMode = TextureWrapMode.Clamp;
        return texture;
    }

    public static RenderTexture CreateRender(int width, int height)
    {
        RenderTexture texture = new RenderTexture(width, height, 24);
        texture.wrapMode = TextureWrapMode.Clamp;
        return texture;
    }

    public static RenderTexture CreateRender(Vector2 size)
    {
        return CreateRender((int)size.x, (int)size.y);
    }
}
