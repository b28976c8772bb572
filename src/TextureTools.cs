/*
 * Static texture helpers. They composite dress, mosaic and decoration layers on the CPU, render
 * sprite layers off-screen through a camera taken from an instantiated prefab, clear a background
 * colour, parse hex colours, fit sprites to an aspect ratio and resize on the GPU with Blit. The
 * per-pixel methods read with GetPixel, write into a new ARGB32 texture from TextureFactory and
 * call Apply once at the end. The shooting methods build temporary objects, render once, then
 * destroy those objects and their instanced materials before returning. White with zero alpha is
 * the empty-pixel marker: DrawDress and DrawDecorationsUnderDress skip it, and GetClearTexture
 * fills with it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextureTools : MonoBehaviour
{
    
    /// <summary>
    /// Multiply-blends a mosaic pattern into a dress, one pixel at a time. Each channel is
    /// dress*mosaic/255 with integer division, so dress r 200 over mosaic r 128 gives 100. Alpha
    /// comes from the dress alone. The output has the dress's size, and the mosaic is sampled
    /// shifted right by a percentage of its own width.
    /// </summary>
    [System.Obsolete("Should be replaced by shaders")]
    public static Texture2D DrawDress(Texture2D textureMosaic, Texture2D dressTexture, int textureOffsetPercent = 0)
    {
        int offset = 0;
        if (textureOffsetPercent > 0)
        {
            // Example: a mosaic 512 wide at 25 percent gives offset 128, so output column x reads
            // mosaic column x+128. Zero or negative percentages leave the offset at 0.
            offset = textureMosaic.width * textureOffsetPercent / 100;
        }

        // The stopwatch only feeds the two timing prints.
        System.Diagnostics.Stopwatch s = System.Diagnostics.Stopwatch.StartNew();
        Texture2D texture = TextureFactory.Create(dressTexture.width, dressTexture.height, TextureFormat.ARGB32);
        print("Creating texture " + texture.width + "x" + texture.height + " time " + s.ElapsedMilliseconds + "ms");

        for (int y = 0; y < texture.height; ++y)
        {
            for (int x = 0; x < texture.width; ++x)
            {
                // This white default is always replaced, because both branches below assign all
                // four channels.
                Color32 colorToSet = Color.white;

                Color32 colorDress = dressTexture.GetPixel(x, y);
                Color32 colorMosaic = textureMosaic.GetPixel(x + offset, y);

                // Empty-marker pixels become fully transparent instead of being multiplied, so the
                // pattern does not tint areas outside the dress.
                if (colorDress.r == 255 && colorDress.g == 255 && colorDress.b == 255 && colorDress.a == 0)
                {
                    colorToSet = Color.clear;
                }
                else
                {
                    // The product is taken as int before dividing, so the largest value is
                    // 255*255/255 = 255 and the byte cast cannot wrap.
                    colorToSet.r = (byte)(colorDress.r * colorMosaic.r / 255);
                    colorToSet.g = (byte)(colorDress.g * colorMosaic.g / 255);
                    colorToSet.b = (byte)(colorDress.b * colorMosaic.b / 255);
                    colorToSet.a = colorDress.a;
                }
                texture.SetPixel(x, y, colorToSet);
            }
        }
        // Apply uploads all the SetPixel changes in one go. Without it the GPU copy of the texture
        // would not show them.
        texture.Apply();
        print("DrawDress " + texture.width + "x" + texture.height + " time " + s.ElapsedMilliseconds + "ms");
        return texture;
    }
    
    /// <summary>
    /// Overload without colours. It passes null, which skips the colour-count check.
    /// </summary>
    public static Texture2D ShootImages(GameObject layersShootPrefab, GameObject shootTexturePrefab, List<Texture> textures)
    {
        return ShootImages(layersShootPrefab, shootTexturePrefab, textures, null);
    }
    /// <summary>
    /// Composites textures by placing each on its own sprite in front of the camera inside the
    /// layersShoot prefab, rendering once, and reading the result into a readable Texture2D. It
    /// returns null for a null or empty list, or when a colours list is given whose count differs
    /// from the texture count.
    /// </summary>
    public static Texture2D ShootImages(GameObject layersShootPrefab, GameObject shootTexturePrefab, List<Texture> textures, List<Color32> colors)
    {
        if (textures == null || textures.Count == 0 || (colors != null && textures.Count != colors.Count))
        {
            return null;
        }

        GameObject layersShoot = Instantiate(layersShootPrefab) as GameObject;

        if (layersShoot == null)
        {
            Debug.Log("Can't load LayersShoot prefab");
            return null;
        }

        Camera shootCamera = layersShoot.GetComponentInChildren<Camera>();

        List<GameObject> models = new List<GameObject>();

        for (int i = 0; i < textures.Count; ++i)
        {
            GameObject texturePrefab = Instantiate(shootTexturePrefab) as GameObject;
            if (texturePrefab == null)
            {
                Debug.Log("Can't load shootTexture prefab");
                return null;
            }

            texturePrefab.name = "ShootTexture" + i;

            exSprite sprite = texturePrefab.GetComponent<exSprite>();
            Vector3 pos = sprite.transform.position;
            // Each layer gets its own depth: texture 0 at z 0, texture 1 at z -1, and so on. For a
            // camera looking along +z, later list entries therefore sit in front.
            pos.z = -i;
            sprite.transform.position = pos;

            sprite.renderer.material.mainTexture = textures[i];

            // The sprite's size in world units is set to the texture's size in pixels.
            sprite.width = textures[i].width;
            sprite.height = textures[i].height;
            models.Add(texturePrefab);            
        }

        // The output size comes from the first texture only. Other textures are not resized to
        // match it.
        int targetTextureWidth = textures[0].width;
        int targetTextureHeight = textures[0].height;

        RenderTexture shootTextureRT =
            TextureFactory.CreateRender(targetTextureWidth, targetTextureHeight);

        shootCamera.targetTexture = shootTextureRT;

        // An aspect of 1 gives a square projection whatever the camera's previous setting was.
        shootCamera.aspect = 1;
        shootCamera.Render();

        // Render() draws synchronously, so the image already sits in the render texture when the
        // camera is detached and the scene objects are destroyed.
        shootCamera.targetTexture = null;

        for (int i = 0; i < models.Count; ++i)
        {
            if (models[i] != null)
            {
                    // Reading renderer.material creates a per-object material instance, which
                    // destroying the GameObject does not remove. It is therefore destroyed
                    // explicitly first.
                    DestroyImmediate(models[i].renderer.material);
                DestroyImmediate(models[i]);
            }
        }

        if (layersShoot != null)
        {
            DestroyImmediate(layersShoot);
        }

        Texture2D shootTexture = TextureFactory.Create(targetTextureWidth, targetTextureHeight, TextureFormat.ARGB32);
        // ReadPixels copies from RenderTexture.active, so the render texture must be active during
        // the call. It is reset afterwards so later rendering is unaffected.
        RenderTexture.active = shootTextureRT;
        shootTexture.ReadPixels(new Rect(0, 0, targetTextureWidth, targetTextureHeight), 0, 0);
        RenderTexture.active = null;

        // The render texture can go now, because the pixels are already in shootTexture's CPU
        // copy. Apply(false) then uploads them without building mipmaps.
        DestroyImmediate(shootTextureRT);

        shootTexture.Apply(false);

        return shootTexture;
    }

    /// <summary>
    /// Renders one texture on a sprite tilted 40 degrees about X, seen by a perspective camera
    /// placed above it. The RenderTexture itself is returned without being read back, so it lives
    /// on after this method and the caller receives the only reference to it.
    /// </summary>
    public static Texture ShootImageWithAngle(GameObject   layersShootPrefab, 
                                              GameObject   shootTexturePrefab, 
                                              Texture2D    texture, 
                                              Vector2      targetSize)
    {
        if (texture == null)
        {
            Debug.LogWarning("texture at ShootImageWithAngle = null");
            return null;
        }

        GameObject layersShoot = Instantiate(layersShootPrefab) as GameObject;

        if (layersShoot == null)
        {
            Debug.Log("Can't load LayersShoot prefab");
            return null;
        }

        Camera shootCamera = layersShoot.GetComponentInChildren<Camera>();

        GameObject texturePrefab = Instantiate(shootTexturePrefab) as GameObject;
        if (texturePrefab == null)
        {
            Debug.Log("Can't load shootTexture prefab");
            return null;
        }

        texturePrefab.name = "ShootTexture";

        exSprite sprite = texturePrefab.GetComponent<exSprite>();
        Vector3  pos = sprite.transform.position;
        sprite.transform.position = pos;
        sprite.renderer.material.mainTexture = texture;
        sprite.color = new Color32(255, 255, 255, 255);
        sprite.width = targetSize.x;
        sprite.height = targetSize.y;

        shootCamera.orthographic = false;

        sprite.transform.Rotate(new Vector3(40 ,0 ,0));

        // Устанавливаем камеру на вершину после нормализации высоты текстуры
        pos = shootCamera.transform.position;
        // The camera's current z is subtracted. Example: sprite height 100 and camera z -10 give
        // -62.5 + 10 = -52.5.
        pos.z = -sprite.height / 1.6f - shootCamera.transform.position.z;
        pos.x = texturePrefab.transform.position.x;
        // The camera is lifted by one full sprite height above the sprite's origin so it looks
        // down onto the tilted plane.
        pos.y = texturePrefab.transform.position.y + sprite.height;
        shootCamera.transform.position = pos;
       
        // Unlike ShootImages, the render texture is sized from targetSize, not from the texture.
        RenderTexture shootTextureRT = TextureFactory.CreateRender(targetSize);

        shootCamera.targetTexture = shootTextureRT;

        shootCamera.aspect = 1;
        shootCamera.Render();

        shootCamera.targetTexture = null;


        if (texturePrefab != null)
        {
            DestroyImmediate(texturePrefab.renderer.material);
            DestroyImmediate(texturePrefab);
        }

        if (layersShoot != null)
        {
            DestroyImmediate(layersShoot);
        }

        return shootTextureRT;
    }

    /// <summary>
    /// Flattens dress layers into one texture of layer 0's size. For each pixel it walks the layers
    /// from last to first and keeps the last non-empty colour seen, so the lowest index wins.
    /// Example: layer 0 empty, layer 1 red, layer 2 blue gives red. Pixels that are empty in every
    /// layer stay Color.clear.
    /// </summary>
    [System.Obsolete("")]
    public static Texture2D DrawDecorationsUnderDress(List<Texture2D> texturesDress, List<Texture2D> texturesDecorations)
    { 
        if (texturesDress == null || texturesDress.Count == 0)
        {
            return null;
        }

        Texture2D target = TextureFactory.Create(texturesDress[0].width, texturesDress[0].height, TextureFormat.ARGB32);

        for (int x = 0; x < target.width; ++x)
        {
            for (int y = 0; y < target.height; ++y)
            {
                Color32 colorToSet = Color.clear;

                for (int i = texturesDress.Count - 1; i >= 0; i--)
                {
                    Color32 color = texturesDress[i].GetPixel(x, y);
                    
                    if (color.r == 255 && color.g == 255 && color.b == 255 && color.a == 0)
                    {                                                                                                                
                        continue;
                    }

                    colorToSet = color;
                }

                target.SetPixel(x, y, colorToSet);
            }
        }

        target.Apply();

        return target;
    }

    /// <summary>
    /// Centres textureDecor on the dress and, for each pixel, takes the decor colour or, when
    /// isPrint is set, multiplies it into the dress colour. As in DrawDecorationsUnderDress, layers
    /// are visited from last to first and an accepted lower index overwrites earlier results.
    /// </summary>
    [System.Obsolete("")]
    public static Texture2D DrawDecorationUsingDressImage(List<Texture2D> texturesDress, Texture2D textureDecor, bool isPrint)
    {
        if (texturesDress == null || texturesDress.Count == 0)
        {
            return null;
        }

        // Offsets are half the size difference. Dress 512 and decor 256 give offsetX 128, so
        // target columns 128..383 read decor columns 0..255. Decor 768 gives -128, which is
        // flipped to 128 below, and posX = x+128 then uses the decor's middle 512 columns.
        int offsetX = (texturesDress[0].width  - textureDecor.width) / 2;
        int offsetY = (texturesDress[0].height - textureDecor.height) / 2;

        if (textureDecor.width > texturesDress[0].width)
        {
            offsetX = -offsetX;
        }

        if (textureDecor.height > texturesDress[0].height)
        {
            offsetY = -offsetY;
        }

        Texture2D target = TextureFactory.Create(texturesDress[0].width, texturesDress[0].height, TextureFormat.ARGB32);

        for (int x = 0; x < target.width; ++x)
        {
            for (int y = 0; y < target.height; ++y)
            {
                Color32 colorToSet = Color.clear;

                for (int i = texturesDress.Count - 1; i >= 0; i--)
                {
                    // Выходим за пределы атласа
                    if (textureDecor.width < texturesDress[0].width && (x < offsetX || x >= textureDecor.width + offsetX))
                    {
                        continue;
                    }

                    // These bounds tests do not depend on the layer. They skip pixels outside a
                    // smaller decor, which then stay clear. On an axis where the decor is not
                    // smaller, no test is made.
                    if (textureDecor.height < texturesDress[0].height && (y < offsetY || y >= textureDecor.height + offsetY))
                    {
                        continue;
                    }

                    Color32 colorDress = texturesDress[i].GetPixel(x, y);

                    // Empty dress pixels are skipped only in print mode. Otherwise the decor is
                    // copied even where the dress is empty.
                    if (isPrint && colorDress.r == 255 && colorDress.g == 255 && colorDress.b == 255 && colorDress.a == 0)
                    {
                        continue;
                    }

                    int posX;
                    int posY;

                    if (textureDecor.width > texturesDress[0].width)
                    {
                        posX = x + offsetX;
                    }
                    else 
                    {
                        posX = x - offsetX;
                    }

                    if (textureDecor.height > texturesDress[0].height)
                    {
                        posY = y + offsetY;
                    }
                    else 
                    {
                        posY = y - offsetY;
                    }

                    Color32 colorDecor = textureDecor.GetPixel(posX, posY);

                    // Opaque black decor pixels are treated as holes and leave colourToSet as it
                    // was.
                    if (colorDecor.r == 0 && colorDecor.g == 0 && colorDecor.b == 0 && colorDecor.a == 255)
                    {                                                                                                                
                        continue;
                    }

                    // Print mode uses the same multiply blend as DrawDress and keeps the dress
                    // alpha. Otherwise the decor pixel replaces the colour outright.
                    if (isPrint)
                    {
                        colorToSet.r = (byte)(colorDress.r * colorDecor.r / 255);
                        colorToSet.g = (byte)(colorDress.g * colorDecor.g / 255);
                        colorToSet.b = (byte)(colorDress.b * colorDecor.b / 255);
                        colorToSet.a = colorDress.a;
                    } else {
                        colorToSet = colorDecor;
                    }
                }

                target.SetPixel(x, y, colorToSet);
            }
        }

        target.Apply();

        return target;
    }
    
    /// <summary>
    /// Copies the texture but turns pixels matching one exact RGBA value into fully transparent
    /// ones. All four channels must match, so a pixel differing by one step in any channel is kept.
    /// </summary>
    public static Texture2D ClearBackgroundColor(Texture2D texture)
    {
        Texture2D target = TextureFactory.Create(texture.width, texture.height, TextureFormat.ARGB32);

        for (int x = 0; x < texture.width; ++x)
        {
            for (int y = 0; y < texture.height; ++y)
            {
                Color32 color = texture.GetPixel(x, y);
                
                if (color.r == 49 && color.g == 77 && color.b == 121 && color.a == 5)
                {                                                                                                                
                   color = Color.clear;
                }

                target.SetPixel(x, y, color);
            }
        }

        target.Apply(false);

        return target;
    }

    /// <summary>
    /// Fills a new texture with the empty marker, white at alpha 0, which the compositing methods
    /// treat as no pixel.
    /// </summary>
    public static Texture2D GetClearTexture(int width, int height)
    {
            Texture2D target = TextureFactory.Create(width, height, TextureFormat.ARGB32);

        Color32 color = new Color32(255, 255, 255, 0);

        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                target.SetPixel(x, y, color);
            }
        }

        target.Apply(false);

        return target;
    }

    /// <summary>
    /// Parses the first six characters as RRGGBB hex, with alpha always 1. For example, "FF8000"
    /// gives (1, 128/255, 0). An empty string gives opaque white. Fewer than six characters make
    /// Substring throw, a non-hex pair makes int.Parse throw, and null throws at Equals.
    /// </summary>
    public static Color ColorFromString(string color)
    {
        if (color.Equals(string.Empty))
        {
            return new Color(1, 1, 1, 1);
        }

        string r = color.Substring(0, 2);
        string g = color.Substring(2, 2);
        string b = color.Substring(4, 2);
        float red = (int.Parse(r, System.Globalization.NumberStyles.HexNumber)) / 255.0f;
        float green = (int.Parse(g, System.Globalization.NumberStyles.HexNumber)) / 255.0f;
        float blue = (int.Parse(b, System.Globalization.NumberStyles.HexNumber)) / 255.0f;

        return new Color(red, green, blue);
    }

    /// <summary>
    /// Uses the sprite's current size as the bounds. Because the fitted size never exceeds the
    /// bounds, repeated calls can only keep or shrink the sprite.
    /// </summary>
    public static void NormalizeSpriteRatioForNewTexture(CustomSprite sprite, Texture2D texture)
    {
        NormalizeSpriteRatioForNewTexture(sprite, texture, sprite.Size.x, sprite.Size.y);
    }

    public static void NormalizeSpriteRatioForNewTexture(CustomSprite sprite, Texture2D texture, float maxWidth, float maxHeight)
    {
        sprite.Size = GetSizeInBounds(new Vector2(texture.width, texture.height), new Vector2(maxWidth, maxHeight));
    }

    public static void NormalizeSpriteRatioForNewTexture(exSprite sprite, Texture2D texture)
    {
        NormalizeSpriteRatioForNewTexture(sprite, texture, sprite.width, sprite.height);
    }

    public static void NormalizeSpriteRatioForNewTexture(exSprite sprite, Texture2D texture, float maxWidth, float maxHeight)
    {
        Vector2 size = GetSizeInBounds(new Vector2(texture.width, texture.height), new Vector2(maxWidth, maxHeight));
        sprite.width = size.x;
        sprite.height = size.y;
    }

    /// <summary>
    /// Fits size inside bounds while keeping its aspect ratio, scaling by width when size is
    /// relatively wider than bounds and by height otherwise. Example: 400x200 in 100x100 has ratio
    /// 2 &gt; 1, so scale 0.25 gives 100x50. A 50x20 texture would scale by 2, but the clamp keeps
    /// it at 50x20 unless scaleUp is set.
    /// </summary>
    public static Vector2 GetSizeInBounds(Vector2 size, Vector2 bounds, bool scaleUp = false)
    {
        float boundsRatio = bounds.x / bounds.y;
        float ratio = size.x / size.y;
        float scale;
        if (ratio > boundsRatio)
        {
            scale = bounds.x / size.x;
        }
        else
        {
            scale = bounds.y / size.y;
        }
        if (!scaleUp)
        {
            scale = Mathf.Clamp01(scale);
        }

        return size * scale;
    }

    public static Texture2D ResizeTexture(Texture2D tex, Vector2 newSize)
    {
        return ResizeTexture(tex, newSize, Color.clear);
    }

    /// <summary>
    /// Resizes on the GPU: the render texture is cleared to bgColor, Blit stretches the whole
    /// source over it, and the result is read back. Sizes are truncated to whole pixels, so 100.9
    /// becomes 100.
    /// </summary>
    public static Texture2D ResizeTexture(Texture2D tex, Vector2 newSize, Color bgColor)
    {
        RenderTexture rt = TextureFactory.CreateRender((int)newSize.x, (int)newSize.y);
        RenderTexture.active = rt;

        GL.Clear(false, true, bgColor);
        Graphics.Blit(tex, rt);

        Texture2D nTex = TextureFactory.Create((int)newSize.x, (int)newSize.y, TextureFormat.ARGB32);
        nTex.ReadPixels(new Rect(0, 0, (int)newSize.x, (int)newSize.y), 0, 0);
        nTex.Apply();
        RenderTexture.active = null;
        Destroy(rt);

        return nTex;
    }
}
