using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Draws the design textures off screen: blends tinted layers into a render texture and reads the
/// result back, lays a material over a dress template and clips a print to the dress.
/// </summary>
public class TextureRenderer : MonoBehaviour
{
    [SerializeField]
    private Shader _blendShader;

    private Material _material;
    private RenderTexture _target;

    private void Awake()
    {
        _material = new Material(_blendShader);
    }

    /// <summary>
    /// Blends at the size of the first texture.
    /// </summary>
    public void BlendTextures(IEnumerable<TextureToBlend> textures)
    {
        Texture first = textures.First().Texture;
        BlendTextures(textures, first.width, first.height);
    }

    /// <summary>
    /// Draws the textures in order, each stretched over the whole target, tinted by its colour and
    /// laid over the ones before by its alpha, on a clear background. GetFinalTexture reads the
    /// result.
    /// </summary>
    public void BlendTextures(IEnumerable<TextureToBlend> textures, int width, int height)
    {
        if (_target != null && (_target.width != width || _target.height != height))
        {
            DestroyImmediate(_target);
        }
        if (_target == null)
        {
            _target = TextureFactory.CreateRender(width, height);
        }
        RenderTexture.active = _target;
        GL.Clear(false, true, Color.clear);
        foreach (TextureToBlend textureToBlend in textures)
        {
            _material.color = textureToBlend.Color;
            Graphics.Blit(textureToBlend.Texture, _material);
        }
        RenderTexture.active = null;
    }

    /// <summary>
    /// A new texture with the last blend, which the caller owns. A tiled texture repeats past its
    /// edges, as a material laid over a dress does; otherwise its edges are clamped.
    /// </summary>
    public Texture2D GetFinalTexture(bool tiled = true)
    {
        Texture2D texture = ReadRenderTexture(_target);
        texture.wrapMode = tiled ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
        return texture;
    }

    /// <summary>
    /// The dress template shaded by the material: the material is repeated tiling times across the
    /// dress and multiplies the dress colours by the material colour, weighted by the material's
    /// alpha; the dress keeps its outline (alpha).
    /// </summary>
    public Texture2D GetDressTexture(Texture2D dress, Texture material, float tiling)
    {
        Color[] dressPixels = dress.GetPixels();
        Color[] materialPixels = GetPixels(material);
        Color[] result = new Color[dressPixels.Length];
        for (int y = 0; y < dress.height; y++)
        {
            for (int x = 0; x < dress.width; x++)
            {
                int i = y * dress.width + x;
                Color m = Sample(materialPixels, material.width, material.height, (x + 0.5f) / dress.width * tiling, (y + 0.5f) / dress.height * tiling);
                Color shade = Color.Lerp(Color.white, m, m.a);
                shade.a = 1;
                result[i] = dressPixels[i] * shade;
            }
        }
        return CreateTexture(dress.width, dress.height, result);
    }

    /// <summary>
    /// A print is printed on the cloth: it shows only where the dress is (the top layer first, the
    /// first layer below it), multiplied by the dress colours. The second layer may be null.
    /// </summary>
    public Texture GetPrintDecorationTexture(Texture decoration, Texture2D dress, Texture2D topDress)
    {
        Color[] decorationPixels = GetPixels(decoration);
        Color[] dressPixels = dress.GetPixels();
        Color[] topPixels = topDress == null ? null : topDress.GetPixels();
        Color[] result = new Color[decorationPixels.Length];
        for (int y = 0; y < decoration.height; y++)
        {
            for (int x = 0; x < decoration.width; x++)
            {
                float u = (x + 0.5f) / decoration.width;
                float v = (y + 0.5f) / decoration.height;
                Color cloth = Sample(dressPixels, dress.width, dress.height, u, v);
                if (topPixels != null)
                {
                    Color top = Sample(topPixels, topDress.width, topDress.height, u, v);
                    if (top.a > 0)
                    {
                        cloth = top;
                    }
                }
                int i = y * decoration.width + x;
                result[i] = decorationPixels[i] * cloth;
            }
        }
        return CreateTexture(decoration.width, decoration.height, result);
    }

    public void Destroy()
    {
        DestroyImmediate(_target);
        Destroy(_material);
        Destroy(gameObject);
    }

    private static Texture2D CreateTexture(int width, int height, Color[] pixels)
    {
        Texture2D texture = TextureFactory.Create(width, height, TextureFormat.ARGB32);
        texture.SetPixels(pixels);
        texture.Apply(false);
        return texture;
    }

    private static Texture2D ReadRenderTexture(RenderTexture renderTexture)
    {
        Texture2D texture = TextureFactory.Create(renderTexture.width, renderTexture.height, TextureFormat.ARGB32);
        // ReadPixels copies from the active render texture.
        RenderTexture.active = renderTexture;
        texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        RenderTexture.active = null;
        texture.Apply(false);
        return texture;
    }

    /// <summary>
    /// The pixels of a texture or of a render texture, bottom row first.
    /// </summary>
    private static Color[] GetPixels(Texture texture)
    {
        Texture2D texture2D = texture as Texture2D;
        if (texture2D != null)
        {
            return texture2D.GetPixels();
        }
        texture2D = ReadRenderTexture((RenderTexture)texture);
        Color[] pixels = texture2D.GetPixels();
        DestroyImmediate(texture2D);
        return pixels;
    }

    /// <summary>
    /// The pixel at texture coordinates (u, v), repeating past the edges.
    /// </summary>
    private static Color Sample(Color[] pixels, int width, int height, float u, float v)
    {
        int x = (int)Mathf.Repeat(u * width, width);
        int y = (int)Mathf.Repeat(v * height, height);
        return pixels[Math.Min(y, height - 1) * width + Math.Min(x, width - 1)];
    }
}
