/*
 * Describes an image by name, source and category, and serializes that description to a
 * dictionary. GetTexture loads the texture on first use through the loader matching the source. It
 * then reuses the cached texture until DestroyCachedTexture releases it in the way that source
 * needs.
 */
using System.Collections.Generic;
using UnityEngine;

public class GenericImage
{
    public enum ImageSource
    {
        Expansion = 0,
        Resource,
        FileSystem,
        Atlas
    }

    public GenericImage(string imageName, ImageSource imageSource, string category = "")
    {
        ImageName = imageName;
        Source = imageSource;
        CategoryName = category;
    }

    public GenericImage(Dictionary<string , object> data)
    {
        Deserialize(data);
    }

    public string ImageName { get; private set; }

    public ImageSource Source { get; private set; }

    public string CategoryName { get; private set; }

    Texture2D _cachedTexture;

    public void DestroyCachedTexture(bool immediate = false)
    {
        // Resource textures are unloaded through Resources, atlas textures are only dropped from
        // the cache, and the rest are destroyed, immediately when asked. The cache is cleared in
        // every case, so the next GetTexture reloads.
        if (_cachedTexture != null)
        {
            if (Source == ImageSource.Resource)
            {
                Resources.UnloadAsset(_cachedTexture);
            }
            else
            {
				if (Source != ImageSource.Atlas)
				{
					if (immediate)
						Object.DestroyImmediate(_cachedTexture);
					else
	                	Object.Destroy(_cachedTexture);
				}
            }
            _cachedTexture = null;
        }
    }

    public Dictionary<string, object> Serialize()
    {
        var data = new Dictionary<string, object>();
        
        data.Add("name", ImageName);
        // The source is stored as its int value, which Deserialize casts back, so saved data
        // depends on the enum order staying fixed.
        data.Add("source", (int)Source);
        data.Add("category", CategoryName);

        return data;
    }

    public void Deserialize(Dictionary<string, object> data)
    {
        // A missing key keeps the current value. After the dictionary constructor, that means a
        // null name or category and the Expansion source.
        if (data.ContainsKey("name"))
        {
            ImageName = (string)data["name"];
        }

        if (data.ContainsKey("source"))
        {
            Source = (ImageSource)(int)data["source"];
        }

        if (data.ContainsKey("category"))
        {
            CategoryName = (string)data["category"];
        }
    }

    public Texture2D GetTexture()
    {
        // A failed load leaves the cache null, so the next call tries to load again.
        if (_cachedTexture == null)
        {
            _cachedTexture = LoadTexture();
        }

        return _cachedTexture;
    }

    Texture2D LoadTexture()
    {
        Texture2D texture;

        switch (Source)
        {
            case ImageSource.Resource:
            case ImageSource.Atlas:
                // Atlas images load from resources like resource images, while file system and
                // expansion names get .png appended.
                texture = DiskTools.LoadTextureFromResources(ImageName);
                break;
            case ImageSource.FileSystem:
                texture = DiskTools.LoadTextureFromFileSystem(ImageName + ".png");
                break;
			case ImageSource.Expansion:
				texture = DiskTools.LoadTextureFromExpansion(ImageName + ".png");
				break;
            default:
                Debug.LogError("Not supported texture source: " + Source);
                return null;
        }

		// Only textures loaded from the file system or expansion get bilinear filtering and
		// clamped wrapping.
		if (Source != ImageSource.Resource && Source != ImageSource.Atlas && texture != null)
		{
			texture.filterMode = FilterMode.Bilinear;
			texture.wrapMode = TextureWrapMode.Clamp;
		}
		
		return texture;
    }

    [System.Obsolete]
    public void SetTextureAndSaveToFileSystem(Texture2D texture)
    {
        _cachedTexture = texture;
        DiskTools.SaveTextureToFile(_cachedTexture, ImageName);
        _cachedTexture.Apply(false, true);

    }

    [System.Obsolete]
    public void SaveToFileSystem()
    {
        if (this.Source != ImageSource.FileSystem)
        {
            Debug.LogError("To save image to file system its Source shoud be FileSystem");
            return;
        }

        DiskTools.SaveTextureToFile(this.GetTexture(), this.ImageName);
    }

    public GenericImage Clone()
    {
        // The copy shares only the description and starts with no cached texture.
        return new GenericImage(this.ImageName, this.Source, this.CategoryName);
    }
}
