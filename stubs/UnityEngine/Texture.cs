// Stand-in for the Unity engine's textures and drawing: Texture2D and RenderTexture hold real pixels (PNG through BigGustave), Material, Shader, Graphics.Blit, GL.Clear.
using System;
using System.Collections.Generic;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    /// <summary>
    /// Texture.cs has no number on its first line of code (using System;), so it gets no overview.
    /// </summary>
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Bilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    // Pixels are kept row by row from the bottom row up, as the engine numbers them.
    public class Texture : Object
    {
        internal int _width;
        internal int _height;
        internal Color32[] _pixels;

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int width { get { return _width; } }
        public int height { get { return _height; } }

        internal void Allocate(int w, int h)
        {
            _width = w;
            _height = h;
            _pixels = new Color32[w * h];
        }

        // A read outside the texture repeats or clamps by the wrap mode.
        internal Color32 PixelAt(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % _width) + _width) % _width;
                y = ((y % _height) + _height) % _height;
            }
            return _pixels[Mathf.Clamp(y, 0, _height - 1) * _width + Mathf.Clamp(x, 0, _width - 1)];
        }

        /// <summary>
        /// This always reads the single nearest pixel, whatever filterMode says. A Unity blit
        /// filters by the texture's filter mode, so scaled or offset draws here show hard pixel
        /// edges.
        /// </summary>
        internal Color32 Sample(float u, float v)
        {
            return PixelAt((int)Math.Floor(u * _width), (int)Math.Floor(v * _height));
        }

        internal void Put(int x, int y, Color32 c)
        {
            if (x >= 0 && y >= 0 && x < _width && y < _height)
            {
                _pixels[y * _width + x] = c;
            }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The format and mipmap arguments are ignored here: every texture holds plain Color32
        /// pixels and has no mip levels, while Unity allocates the given format and a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Allocate(width, height);
        }

        public Color GetPixel(int x, int y) { return PixelAt(x, y); }
        public void SetPixel(int x, int y, Color color) { Put(x, y, color); }

        public Color[] GetPixels()
        {
            return Array.ConvertAll(_pixels, c => (Color)c);
        }

        public void SetPixels(Color[] colors)
        {
            _pixels = Array.ConvertAll(colors, c => (Color32)c);
        }

        /// <summary>
        /// This does nothing in the stub, because every pixel read goes straight to _pixels. In
        /// Unity, SetPixel and SetPixels changes reach the GPU copy only after Apply.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        // Copies a rectangle of the active render texture to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x;
                    int sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < from.width && sy < from.height)
                    {
                        Put(destX + x, destY + y, from._pixels[sy * from.width + sx]);
                    }
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(_width, _height, true);
            for (int y = 0; y < _height; y++)
            {
                for (int x = 0; x < _width; x++)
                {
                    Color32 c = _pixels[(_height - 1 - y) * _width + x];
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, y);
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                builder.Save(stream);
                return stream.ToArray();
            }
        }

        // Takes the size and pixels of a PNG image; false when the data is no PNG.
        public bool LoadImage(byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(data);
            }
            catch (Exception)
            {
                return false;
            }
            Allocate(png.Width, png.Height);
            for (int y = 0; y < _height; y++)
            {
                for (int x = 0; x < _width; x++)
                {
                    Pixel p = png.GetPixel(x, y);
                    _pixels[(_height - 1 - y) * _width + x] = new Color32(p.R, p.G, p.B, png.HasAlphaChannel ? p.A : (byte)255);
                }
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// The depth argument is ignored. Unity would give the render texture a depth buffer of
        /// that many bits, but here it is only a colour array.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            Allocate(width, height);
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        // No shader effects are drawn, so the shader is not kept.
        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            mainTextureScale = source.mainTextureScale;
            mainTextureOffset = source.mainTextureOffset;
            _colors = new Dictionary<string, Color>(source._colors);
            _textures = new Dictionary<string, Texture>(source._textures);
        }

        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; } = Vector2.zero;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string propertyName, Color value) { _colors[propertyName] = value; }
        public void SetTexture(string propertyName, Texture value) { _textures[propertyName] = value; }
        // The callers offset the main texture ("_MainTex").
        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            mainTextureOffset = offset;
        }


        public Color GetColor(string propertyName)
        {
            Color c;
            return _colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return _textures.TryGetValue(propertyName, out t) ? t : null;
        }
    }

    // Drawing on the CPU: a blit stretches the source over the target (with a material: its
    // tiling, offset and colour, blended over by alpha); no shader effects.
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            Blit(source, dest, null);
        }

        public static void Blit(Texture source, Material mat)
        {
            Blit(source, RenderTexture.active, mat);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            RenderTexture.active = dest;
            Texture from = source ?? (mat != null ? mat.mainTexture : null);
            if (dest == null || from == null || from._pixels == null || from.width == 0 || from.height == 0)
            {
                return;
            }
            Vector2 scale = mat != null ? mat.mainTextureScale : Vector2.one;
            Vector2 offset = mat != null ? mat.mainTextureOffset : Vector2.zero;
            Color tint = mat != null ? mat.color : Color.white;
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    Color c = (Color)from.Sample((x + 0.5f) / dest.width * scale.x + offset.x, (y + 0.5f) / dest.height * scale.y + offset.y) * tint;
                    if (mat != null)
                    {
                        Color under = dest._pixels[y * dest.width + x];
                        c = new Color(c.r * c.a + under.r * (1 - c.a), c.g * c.a + under.g * (1 - c.a), c.b * c.a + under.b * (1 - c.a), c.a + under.a * (1 - c.a));
                    }
                    dest._pixels[y * dest.width + x] = c;
                }
            }
        }
    }

    public static class GL
    {
        // The callers clear the colour of the active render texture.
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            // The colour is filled even when clearColor is false, and clearDepth has no effect.
            // Unity honours both flags.
            Array.Fill(RenderTexture.active._pixels, (Color32)backgroundColor);
        }
    }
}
