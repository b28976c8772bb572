/*
 * Holds a clothing material as an ordered list of tinted image layers, plus a thumbnail and a
 * category, on top of the shared ClothesElement base. Layers are appended by AddLayer and exposed
 * read-only. GenerateThumbnailImage blends the layers in insertion order through a TextureRenderer
 * and writes the result to disk under the thumbnail's image name.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Fashion
{
    public class ClothesMaterial : ClothesElement
    {
        protected List<Layer> _layers = new List<Layer>();
        
        public ClothesMaterial(string name) : base(name) {}
        /// <summary>
        /// Builds the material entirely from a saved dictionary through Deserialize rather than
        /// from a name.
        /// </summary>
        public ClothesMaterial(Dictionary<string, object> data)
        {
            Deserialize(data);            
        }

        public class Layer
        {
            public Color color;
            public GenericImage image;
            public bool isFixed;
        }

        public GenericImage ThumbnailImage { get; set; }
        public ClothesMaterialCategory Category { get; set; }

        public ReadOnlyCollection<Layer> Layers
        {
            get { return _layers.AsReadOnly(); }
        }

        [Obsolete("used to create bunlde")]
        public void GenerateThumbnailImage(TextureRenderer textureRenderer)
        {
            // Fixed layers ignore their stored colour and pass white to the blend; other layers
            // pass their own colour.
            var toBlend = _layers.Select(layer => new TextureToBlend(layer.image.GetTexture(), layer.isFixed ? Color.white : layer.color));
            textureRenderer.BlendTextures(toBlend);
            var texture = textureRenderer.GetFinalTexture();
            // Cached layer textures are released once the blend is done, and the final texture is
            // destroyed after it is saved.
            _layers.ForEach(layer => layer.image.DestroyCachedTexture());
            var filename = ThumbnailImage.ImageName;
            DiskTools.SaveTextureToFile(texture, filename);
            UnityEngine.Object.Destroy(texture);
        }

        public void AddLayer(Layer layer)
        {
            _layers.Add(layer);
        }
    }
}
