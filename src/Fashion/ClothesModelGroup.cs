/*
 * Holds a named group of clothes models with an optional directory and image, and hands out
 * filtered views of them. Models are only ever appended. GetClothesModels and
 * GetActiveClothesModels return read-only wrappers, while GetEditableClothesModels returns a new
 * list that callers can change without touching the group.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fashion
{
    public class ClothesModelGroup
    {
        protected List<ClothesModel> models;

        public ClothesModelGroup(string name)
        {
            this.models = new List<ClothesModel>();
            this.Name = name;
        }

        public ClothesModelGroup(string name, string dir, GenericImage image)
        {
            this.models = new List<ClothesModel>();
            this.Name = name;
            // Directory is set only here; ClothesModelsManager compares it with the plist "group"
            // value and uses it as the image path prefix.
            this.Directory = dir;
            this.Image = image;
        }

        public string Directory { get; private set; }
        public string Name { get; set; }
        public GenericImage Image { get; set; }

        public void AddClothesModel(ClothesModel model)
        {
            models.Add(model);
        }

        public ReadOnlyCollection<ClothesModel> GetClothesModels()
        {
            return models.AsReadOnly();
        }

        /// <summary>
        /// Builds a fresh list on each call, keeping the models' insertion order.
        /// </summary>
        public ReadOnlyCollection<ClothesModel> GetActiveClothesModels()
        {
            List<ClothesModel> _models = new List<ClothesModel>();

            foreach (ClothesModel model in models)
            {
                if (model.Active)
                {
                    _models.Add(model);
                }
            }

            return _models.AsReadOnly();
        }

        /// <summary>
        /// With onlyUnlocked false this returns a plain copy of all models.
        /// </summary>
        public List<ClothesModel> GetEditableClothesModels(bool onlyUnlocked = false)
        {
            List<ClothesModel> _models = new List<ClothesModel>();

            foreach (ClothesModel model in models)
            {
                if (onlyUnlocked && !model.Unlocked)
                {
                    continue;
                }

                _models.Add(model);
            }

            return _models;
        }
    }
}
