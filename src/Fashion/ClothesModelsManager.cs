/*
 * Loads clothes designs from two plists and files each design into one of five fixed groups. The
 * design plist comes from expansion storage; the groups plist comes from resources and maps each
 * image to a group and a layer count. Models live in a name-keyed dictionary, and categories and
 * types are created on demand; LoadDesignsOffsetsFromPlist later fills in each type's silhouette
 * image and offsets. The load methods must run before Deserialize, which only updates models
 * already known by name from the "Models" list that Serialize writes. A purchase sets the model
 * active and raises OnClothesModelPurchased.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.ObjectModel;

namespace Fashion
{
    public class ClothesModelsManager : IPlistSerializable
    {
        /// <summary>
        /// Keyed by category name and created on demand while designs load.
        /// </summary>
        protected Dictionary<string, ClothesModelCategory> _categories = new Dictionary<string, ClothesModelCategory>();
        /// <summary>
        /// Filled by LoadDesignsFromPlist in a fixed order, which GetGroupByIndex relies on.
        /// </summary>
        protected List<ClothesModelGroup> _groups = new List<ClothesModelGroup>();

        /// <summary>
        /// Keyed by title. Only designs whose image was found in the groups plist and matched a
        /// group directory are stored here.
        /// </summary>
        protected Dictionary<string, ClothesModel> _models = new Dictionary<string, ClothesModel>();
        protected Dictionary<string, Package> _packages = new Dictionary<string, Package>();
        /// <summary>
        /// Keyed by type name and shared by design loading and offset loading, so both fill the
        /// same type objects.
        /// </summary>
        protected Dictionary<string, ClothesModelType> _types = new Dictionary<string, ClothesModelType>();

        public ClothesModelsManager()
        {
        }

        /// <summary>
        /// Raised by ClothesModelPurchase after the model has been marked active.
        /// </summary>
        public event Action<ClothesModel> OnClothesModelPurchased;

        #region PlistSerializable

        public Dictionary<string, object> Serialize()
        {
            List<object> models = new List<object>();
            foreach (KeyValuePair<string, ClothesModel> kvp in _models)
            {
                models.Add(kvp.Value.Serialize());
            }

            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("Models", models);

            return data;
        }

        /// <summary>
        /// An empty dictionary leaves the models as loaded. Otherwise "Models" must exist, and
        /// entries whose "Name" is unknown are skipped, because the lookup does not autocreate.
        /// </summary>
        public void Deserialize(Dictionary<string, object> data)
        {
            if (data.Count == 0)
            {
                return;
            }

            List<object> _models = (List<object>)data["Models"];
            foreach (Dictionary<string, object> model in _models)
            {
                ClothesModel obj = GetModelByName((string)model["Name"]);
                if (obj != null)
                {
                    obj.Deserialize(model);
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds the five groups, then reads each design, resolves its group and layer count from
        /// the groups plist and adds it to both the group and _models. Always returns true when it
        /// finishes.
        /// </summary>
        public bool LoadDesignsFromPlist(string filenameDesings, string filenameGroups)
        {
            // The second argument is the directory that a design's "group" value must equal, for
            // example "Outerwear" for the group named "Outwear".
            _groups.Add(new ClothesModelGroup("Dress", "Dresses", new GenericImage("design-category-dresses", GenericImage.ImageSource.Atlas)));
            _groups.Add(new ClothesModelGroup("Bottom", "Bottoms", new GenericImage("design-category-bottoms", GenericImage.ImageSource.Atlas)));
            _groups.Add(new ClothesModelGroup("Top", "Tops", new GenericImage("design-category-tops", GenericImage.ImageSource.Atlas)));
            _groups.Add(new ClothesModelGroup("Outwear", "Outerwear", new GenericImage("design-category-outerwear", GenericImage.ImageSource.Atlas)));
            _groups.Add(new ClothesModelGroup("Beach", "Beach", new GenericImage("design-category-beach", GenericImage.ImageSource.Atlas)));

            // Load a dictionary from plist
            Dictionary<string, object> data = (Dictionary<string, object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFromExpansion(filenameDesings + ".txt"));
            // Unlike the design file, the groups file comes from Resources and its name is used as
            // given, with no ".txt" appended.
            Dictionary<string, object> groupsData = (Dictionary<string, object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFileFromResources(filenameGroups) );
            
            // Keyed by image name without extension; each entry holds "group" and "layersCount".
            Dictionary<string, object> groups = (Dictionary<string, object>)groupsData["Groups"];

            foreach (Dictionary<string, object> itemData in (List<object>)data["designs"])
            {
                ClothesModel clothesmodel = new ClothesModel((string)itemData["title"]);

                // Category, type and traits are created here even for designs that are later
                // dropped because their image is missing from the groups plist.
                clothesmodel.Category = GetCategory((string)itemData["category"], true);
                clothesmodel.ModelType = GetType((string)itemData["type"], true);
                // Cost and the unlocked flag must be boxed as int and bool, otherwise the unboxing
                // casts throw.
                clothesmodel.PurchaseCost = (int)itemData["purchaseCost"];

                clothesmodel.Unlocked = (bool)itemData["unlocked"];

                foreach (string item in (List<object>)itemData["traits"])
                {
                    clothesmodel.AddTrait(AppModel.Instance.TraitsManager.GetTraitByName(item, true));
                }

                string image_path = (string)itemData["imagepath"];
                // "coat01.png" becomes "coat01", which is the key into the groups plist.
                image_path = image_path.Substring(0, image_path.Length - 4); // remove ".png"


                bool foundgood = false;

                // Designs missing from the groups plist are skipped and never reach _models or any
                // group.
                if (!groups.ContainsKey(image_path))
                {
                   continue;
                }

                Dictionary<string, object> aItemData = (Dictionary<string, object>)groups[image_path];

                string group = (string)aItemData["group"];
                int layercount = (int)aItemData["layersCount"];
                // Linear search by Directory in which the first matching group wins; if none
                // matches, foundgood stays false and the design is dropped.
                foreach (ClothesModelGroup searchgroup in _groups)
                {
                    if (searchgroup.Directory != group)
                        continue;



                    // Found the group, add it
                    clothesmodel.Group = searchgroup;
                    GenericImage image = new GenericImage(searchgroup.Directory + "/" + image_path, GenericImage.ImageSource.Expansion);
                    clothesmodel.AddLayer(image);
                    // A layer count of 1 gives only "Outerwear/coat01"; 2 or more also adds
                    // "Outerwear/coat01_a". No third layer is created, however large the count.
                    if (layercount >=2 )
                    {
                        GenericImage image_a = new GenericImage(searchgroup.Directory + "/" + image_path + "_a", GenericImage.ImageSource.Expansion);
                        clothesmodel.AddLayer(image_a);
                    }

                    // Thumbnails resolve to "RetinaThumbnails/coat01_2x_thumb" and
                    // "RetinaThumbnails/large/coat01_2x_thumb".
                    GenericImage imagethm = new GenericImage("RetinaThumbnails/" + image_path + "_2x_thumb", GenericImage.ImageSource.Expansion);
                    clothesmodel.ThumbnailImage = imagethm;
                    clothesmodel.LargeThumbnailImage = new GenericImage("RetinaThumbnails/large/" + image_path + "_2x_thumb", GenericImage.ImageSource.Expansion);

                    foundgood = true;

                    searchgroup.AddClothesModel(clothesmodel);
                    break;
                }
                if (foundgood == true)
                {
                    // Add the model to the managers model
                    _models.Add(clothesmodel.Name, clothesmodel);
                }
            }

            return true;
        }

        /// <summary>
        /// Each top-level key is a type name, created if no design used it, mapping to a silhouette
        /// image, a scale and x, y, width and height offsets. Always returns true when it finishes.
        /// </summary>
        public bool LoadDesignsOffsetsFromPlist(string plistFilename)
        {
            Dictionary<string, object> data = (Dictionary<string, object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFileFromResources(plistFilename));

            foreach (string key in data.Keys)
            {
                Dictionary<string, object> content = (Dictionary<string, object>)data[key];

                ClothesModelType type = GetType(key, true);
                string imgFile = (string)content["silhouetteImage"];

                // The silhouette folder depends on the build type, "Silhouettes/lo res/" or
                // "Silhouettes/hi res/", with the four-character extension removed. Any other
                // build type logs an error and leaves SilhouetteImage unchanged, while the offsets
                // are still set.
                switch (ResourceHolder.Instance.BuildType)
                {
                    case BuildTypeEnum.LowResTextures:
                        type.SilhouetteImage = new GenericImage("Silhouettes/lo res/" + imgFile.Substring(0, imgFile.Length - 4), GenericImage.ImageSource.Resource);
                        break;
                    case BuildTypeEnum.HighResTextures:
                        type.SilhouetteImage = new GenericImage("Silhouettes/hi res/" + imgFile.Substring(0, imgFile.Length - 4), GenericImage.ImageSource.Resource);
                        break;
                    default:
                        UnityEngine.Debug.LogError("!!");
                        break;
                }
                
                type.OffsetScale  = Convert.ToDouble(content["scale"]);
                type.OffsetX = (int)content["x"];
                type.OffsetY = (int)content["y"];
                type.OffsetWidth = (int)content["width"];
                type.OffsetHeight = (int)content["height"];
            }

            return true;
        }

        /// <summary>
        /// With autocreate, a bare model is added to _models without belonging to any group.
        /// </summary>
        public ClothesModel GetModelByName(string name, bool autocreate = false)
        {
            if (_models.ContainsKey(name))
            {
                return _models[name];
            }
            else if (autocreate)
            {
                ClothesModel model = new ClothesModel(name);
                _models.Add(name, model);
                return model;
            }

            return null;
        }
        
        /// <summary>
        /// This overload takes a type name and does not replace object.GetType(). Unknown names
        /// give null unless autocreate is set, in which case a new type is stored and returned.
        /// </summary>
        public ClothesModelType GetType(string name, bool autocreate = false)
        {
            if (_types.ContainsKey(name))
            {
                return _types[name];
            }
            else if (autocreate)
            {
                ClothesModelType type = new ClothesModelType(name);
                _types.Add(name, type);
                return type;
            }

            return null;
        }

        public int GetGroupsCount()
        {
            return _groups.Count;
        }

        /// <summary>
        /// The index follows load order: 0 Dress, 1 Bottom, 2 Top, 3 Outwear, 4 Beach. An
        /// out-of-range index throws.
        /// </summary>
        public ClothesModelGroup GetGroupByIndex(int index)
        {
            return _groups[index];
        }

        public ReadOnlyCollection<ClothesModelGroup> GetAllGroups()
        {
            return _groups.AsReadOnly();
        }

        public ClothesModelCategory GetCategory(string name, bool autocreate = false)
        {
            if (_categories.ContainsKey(name))
            {
                return _categories[name];
            }
            else if (autocreate)
            {
                ClothesModelCategory cat = new ClothesModelCategory(name);
                _categories.Add(name, cat);
                return cat;
            }
            return null;
        }

        /// <summary>
        /// Builds a fresh read-only list in dictionary enumeration order.
        /// </summary>
        public ReadOnlyCollection<ClothesModel> GetActiveClothesModels()
        {
            List<ClothesModel> models = new List<ClothesModel>();

            foreach (KeyValuePair<string, ClothesModel> kvp in _models)
            {
                if (!kvp.Value.Active)
                {
                    continue;
                }

                models.Add(kvp.Value);
            }

            return models.AsReadOnly();
        }

        /// <summary>
        /// With onlyPremium true, models with no package or with a non-premium package are left
        /// out.
        /// </summary>
        public ReadOnlyCollection<ClothesModel> GetClothesModels(bool onlyPremium = false)
        {
            List<ClothesModel> models = new List<ClothesModel>();

            foreach (KeyValuePair<string, ClothesModel> kvp in _models)
            {
                if (onlyPremium && (kvp.Value.Package == null || !kvp.Value.Package.IsPremium))
                    continue;
                
                models.Add(kvp.Value);
            }

            return models.AsReadOnly();
        }

        /// <summary>
        /// Returns inactive models, applying the same premium rule as GetClothesModels.
        /// </summary>
        public ReadOnlyCollection<ClothesModel> GetNotActiveClothesModels(bool onlyPremium = false)
        {
            List<ClothesModel> models = new List<ClothesModel>();

            foreach (KeyValuePair<string, ClothesModel> kvp in _models)
            {
                if (kvp.Value.Active)
                {
                    continue;
                }

                if (onlyPremium && (kvp.Value.Package == null || !kvp.Value.Package.IsPremium))
                    continue;

                models.Add(kvp.Value);
            }

            return models.AsReadOnly();
        }

        /// <summary>
        /// Unlocked is always required. With the flag set, the model must also be active or priced,
        /// so an unlocked, inactive and unpriced model is dropped.
        /// </summary>
        public List<ClothesModel> GetUnlockedClothesModels(bool onlyActiveOrCoinPriced = false)
        {
            List<ClothesModel> models = new List<ClothesModel>();

            foreach (KeyValuePair<string, ClothesModel> kvp in _models)
            {
                if (!kvp.Value.Unlocked)
                {
                    continue;
                }

                if (onlyActiveOrCoinPriced && (!kvp.Value.Active && !kvp.Value.IsPriced()))
                {
                    continue;
                }

                models.Add(kvp.Value);
            }

            return models;
        }

        /// <summary>
        /// Returns null instead of an empty list when no model has the trait.
        /// </summary>
        public List<ClothesModel> GetClothesModelsWithTrait(Trait trait)
        {
            List<ClothesModel> models = new List<ClothesModel>();

            foreach (KeyValuePair<string, ClothesModel> kvp in _models)
            {
                if (kvp.Value.HasTrait(trait))
                {
                    models.Add(kvp.Value);
                }
            }

            return models.Count > 0 ? models : null;
        }

        /// <summary>
        /// Filters the given list rather than all models, and returns null when nothing matches.
        /// </summary>
        public List<ClothesModel> GetClothesModelsWithTrait(List<ClothesModel> models, Trait trait)
        {
            List<ClothesModel> _models = new List<ClothesModel>();

            foreach (ClothesModel model in models)
            {
                if (model.HasTrait(trait))
                {
                    _models.Add(model);
                }
            }

            if (_models.Count > 0)
                return _models;
            else
                return null;
        }

        /// <summary>
        /// Case-insensitive prefix match on the group Name using the current culture, so "b"
        /// returns Bottom and Beach.
        /// </summary>
        public List<ClothesModelGroup> GetAllGroupsBeginsWith(string name)
        {
            return new List<ClothesModelGroup>(
                from x in _groups
                where x.Name.StartsWith(name, StringComparison.CurrentCultureIgnoreCase)
                select x
            );
        }

        /// <summary>
        /// Null groups means all groups. Only models placed in a group are counted, and an empty
        /// list, not null, is returned when nothing matches.
        /// </summary>
        public List<Trait> GetAllClothesModelsTraitsFromGroups(List<ClothesModelGroup> groups, bool onlyNonPrimatyTraits = false)
        {
            List<Trait> traits = new List<Trait>();

            if (groups == null)
            {
                groups = _groups;
            }

            foreach (ClothesModelGroup group in groups)
            {
                ReadOnlyCollection<ClothesModel> models = group.GetClothesModels();

                foreach (ClothesModel model in models)
                {
                    foreach (Trait trait in model.GetTraits())
                    {
                        if (onlyNonPrimatyTraits && trait.Primary)
                        {
                            continue;
                        }

                        if (!traits.Contains(trait))
                            traits.Add(trait);
                    }
                }
            }

            return traits;
        }

        /// <summary>
        /// Marks the model active and notifies subscribers; it does not change Unlocked, cost or
        /// any package.
        /// </summary>
        public void ClothesModelPurchase(ClothesModel clothesmodel)
        {
            clothesmodel.Active = true;

            if (OnClothesModelPurchased != null) OnClothesModelPurchased(clothesmodel);
        }


        /// <summary>
        /// Same distinct-trait collection, but over every stored model; returns null when none is
        /// found.
        /// </summary>
        public List<Trait> GetAllClothesModelsTraits(bool onlyNonPrimatyTraits)
        {
            List<Trait> traits = new List<Trait>();

            foreach (var kpv in _models)
            {
                foreach (Trait trait in kpv.Value.GetTraits())
                {
                    if (onlyNonPrimatyTraits && trait.Primary)
                    {
                        continue;
                    }

                    if (!traits.Contains(trait))
                        traits.Add(trait);
                }
            }

            return traits.Count > 0 ? traits : null;
        }

        /// <summary>
        /// Keeps the models that carry every listed trait, so an empty trait list lets every model
        /// through. Returns null when nothing qualifies.
        /// </summary>
        public List<ClothesModel> GetClothesModelsWithTrait(List<ClothesModel> models, List<Trait> traits)
        {
            List<ClothesModel> _models = new List<ClothesModel>();

            foreach (ClothesModel model in models)
            {
                bool modelHasAllTraits = true;
                foreach (Trait trait in traits)
                {
                    if (!model.HasTrait(trait))
                    {
                        modelHasAllTraits = false;
                        break;
                    }
                }

                if (modelHasAllTraits)
                {
                    _models.Add(model);
                }
            }

            return _models.Count > 0 ? _models : null;
        }
    }
}
