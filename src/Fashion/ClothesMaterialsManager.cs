/*
 * Loads the catalogue of clothing materials from a plist text file and keeps them in a name-keyed
 * dictionary, along with categories created on demand and a filter-to-image table, then answers
 * queries over them. LoadMaterialsFromPlist must run before Deserialize, because Deserialize only
 * updates materials already in the dictionary by name and skips unknown ones. Serialize writes
 * each material's own Serialize output under the "Materials" key, which is the key Deserialize
 * reads back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Fashion
{
    public class ClothesMaterialsManager : IPlistSerializable
    {
        /// <summary>
        /// Keyed by category name and filled lazily by GetCategory with autocreate while materials
        /// load.
        /// </summary>
        protected Dictionary<string, ClothesMaterialCategory> _categories = new Dictionary<string, ClothesMaterialCategory>();
        /// <summary>
        /// Maps a filter name to the item name used for its image; Add throws on a repeated filter
        /// name.
        /// </summary>
        protected Dictionary<string, string> _materialsFilters = new Dictionary<string, string>();

        /// <summary>
        /// Keyed by material title; a second material with the same title makes Dictionary.Add
        /// throw during loading.
        /// </summary>
        protected Dictionary<string, ClothesMaterial> _materials = new Dictionary<string, ClothesMaterial>();

        public ClothesMaterialsManager()
        {
        }

        /// <summary>
        /// Each list entry must be a dictionary with string "filter" and "itemForImage" values,
        /// otherwise the cast throws. Returns true whenever it finishes.
        /// </summary>
        public bool LoadMaterialFiltersFromPlist(List<object> filtersFromPlist)
        {
            foreach (Dictionary<string, object> item in filtersFromPlist)
            {
                string filter_name = (string)item["filter"];
                string itemForImage = (string)item["itemForImage"];
                _materialsFilters.Add(filter_name, itemForImage);
            }

            return true;
        }

        /// <summary>
        /// Reads "&lt;filenameDesings&gt;.txt" from expansion storage, parses it as a plist and
        /// builds one material per entry of its "materials" list, with category, cost, traits,
        /// thumbnail and up to three layers.
        /// </summary>
        public bool LoadMaterialsFromPlist(string filenameDesings)
        {
            Dictionary<string, object> data = (Dictionary<string, object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFromExpansion(filenameDesings + ".txt"));

            foreach (Dictionary<string, object> itemData in (List<object>)data["materials"])
            {
                ClothesMaterial clothesmaterial = new ClothesMaterial((string)itemData["title"]);

                clothesmaterial.Category = GetCategory((string)itemData["category"], true);
                // The plist value must be boxed as an int; the unboxing cast fails for any other
                // numeric type.
                clothesmaterial.PurchaseCost = (int)itemData["costToUse"];

                foreach (string item in (List<object>)itemData["traits"])
                {
                    // Traits come from the shared TraitsManager with its autocreate flag set to
                    // true.
                    clothesmaterial.AddTrait(AppModel.Instance.TraitsManager.GetTraitByName(item, true));
                }
                string image_path = (string)itemData["imagePath"];
                // Assumes a four-character extension, so "silk.png" yields "silk"; a string
                // shorter than four characters makes Substring throw.
                image_path = image_path.Substring(0, image_path.Length - 4); // remove ".png"
                clothesmaterial.FileName = image_path;
                // For file "silk" the thumbnail path is "Thumbnails/Materials/Thumbnails_silk".
                clothesmaterial.ThumbnailImage = new GenericImage("Thumbnails/Materials/Thumbnails_" + clothesmaterial.FileName, GenericImage.ImageSource.Expansion, "Thumbnails");

                // Layers 1 to 3 use the image names base, base_a and base_b, for example "silk",
                // "silk_a" and "silk_b".
                for (int j = 1; j <= 3; j++)
                {
                    ClothesMaterial.Layer layer = new ClothesMaterial.Layer();
                    string tmpImgPath = string.Empty;

                    string layerMaterialColourId = "layer" + j + "Colour";
                    string layerMaterialFixedId = "layer" + j + "Fixed";
                    // Every colour and fixed key for all three layers must be present, even for a
                    // layer that is later skipped; a missing key throws.
                    string _col = (string)itemData[layerMaterialColourId];
                    layer.color = TextureTools.ColorFromString(_col);
                    layer.isFixed = (bool)itemData[layerMaterialFixedId];

                    // Layer 1 is always added. Layers 2 and 3 are skipped when they have no colour
                    // and are not fixed, so a material with only layer 1 set ends up with a single
                    // layer.
                    if ((string.IsNullOrEmpty(_col) && layer.isFixed == false) && j > 1)
                    {
                        continue;
                    }

                    if (j == 1)
                    {
                        tmpImgPath = image_path;
                    }
                    else if (j == 2)
                    {
                        tmpImgPath = image_path + "_a";
                    }
                    else if (j == 3)
                    {
                        tmpImgPath = image_path + "_b";
                    }

                    // Layer 2 of "silk" gets the image path "Materials/silk_a".
                    layer.image = new GenericImage("Materials/" + tmpImgPath, GenericImage.ImageSource.Expansion, "Materials");


                    clothesmaterial.AddLayer(layer);
                }

                // Add the material to the managers model
                _materials.Add(clothesmaterial.Name, clothesmaterial);
            }

            return true;
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown name.
        /// </summary>
        public ClothesMaterial GetMaterialByName(string name)
        {
            if (_materials.ContainsKey(name))
            {
                return _materials[name];
            }

            return null;
        }

        /// <summary>
        /// With autocreate false an unknown name yields null; with true a new category is stored
        /// and returned, so later calls get that same instance.
        /// </summary>
        public ClothesMaterialCategory GetCategory(string name, bool autocreate = false)
        {
            if (_categories.ContainsKey(name))
            {
                return _categories[name];
            }
            else if (autocreate)
            {
                ClothesMaterialCategory cat = new ClothesMaterialCategory(name);
                _categories.Add(name, cat);
                return cat;
            }
            return null;
        }
        
        /// <summary>
        /// Returns a new list in dictionary enumeration order. The filters combine, so with both
        /// true a material must be unlocked and active.
        /// </summary>
        public List<ClothesMaterial> GetEditableMaterials(bool onlyUnlocked = false, bool onlyActive = false)
        {
            List<ClothesMaterial> materials = new List<ClothesMaterial>();

            foreach (KeyValuePair<string, ClothesMaterial> kvp in _materials)
            {
                if (onlyUnlocked && !kvp.Value.Unlocked)
                {
                    continue;
                }

                if (onlyActive && !kvp.Value.Active)
                {
                    continue;
                }

                materials.Add(kvp.Value);
            }

            return materials;
        }

        /// <summary>
        /// Collects distinct traits across all materials, using List.Contains and therefore the
        /// trait's Equals.
        /// </summary>
        public List<Trait> GetAllMaterialsTraits()
        {
            List<Trait> traits = new List<Trait>();

            foreach (KeyValuePair<string, ClothesMaterial> kvp in _materials)
            {
                foreach (Trait trait in kvp.Value.GetTraits())
                {
                    if (!traits.Contains(trait))
                        traits.Add(trait);
                }
            }

            // Callers get null, not an empty list, when no material has traits.
            if (traits.Count > 0)
                return traits;
            else
                return null;
        }

        /// <summary>
        /// With no trait given it returns every material, filtered by Unlocked if asked. With a
        /// trait, matching is by trait Name, and a material is added once per matching trait it
        /// carries, so two traits of the same name on one material give two entries.
        /// </summary>
        public List<ClothesMaterial> GetMaterialsByTrait(Trait traitCompare = null, bool onlyUnlocked = false)
        {
            List<ClothesMaterial> materials = new List<ClothesMaterial>();

            foreach (KeyValuePair<string, ClothesMaterial> kvp in _materials)
            {
                if (traitCompare == null)
                {
                    if (onlyUnlocked && !kvp.Value.Unlocked)
                    {
                        continue;
                    }

                    materials.Add(kvp.Value);
                    continue;
                }

                ReadOnlyCollection<Trait> traits = kvp.Value.GetTraits();
                foreach (Trait trait in traits)
                {
                    if (traitCompare != null && trait.Name != traitCompare.Name)
                        continue;
                    
                    if (onlyUnlocked && !kvp.Value.Unlocked)
                    {
                        continue;
                    }

                    materials.Add(kvp.Value);
                }
            }

            return materials;
        }

        /// <summary>
        /// Finds the most recently unlocked material and returns its package's live material list,
        /// not a copy. Returns null when nothing is unlocked or the latest material has no package.
        /// </summary>
        public List<ClothesMaterial> GetNewMaterials()
        {
            var materialsSortedByUnlockDate = GetEditableMaterials(true);
            // Ascending sort by UnlockedTime, so the last element is the latest; List.Sort is
            // unstable, so equal times keep no guaranteed order.
            materialsSortedByUnlockDate.Sort((t1, t2) => t1.UnlockedTime.CompareTo(t2.UnlockedTime));
            if (materialsSortedByUnlockDate.Count == 0) return null;
            var latestUnlocked = materialsSortedByUnlockDate[materialsSortedByUnlockDate.Count - 1];
            var package = latestUnlocked.Package;
            return package != null ? package.GetEditableMaterials() : null;
        }

        /// <summary>
        /// Returns the internal dictionary itself, so changes made by the caller alter the
        /// manager's state.
        /// </summary>
        public Dictionary<string, string> GetMaterialsFilters()
        {
            return _materialsFilters;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public Dictionary<string, ClothesMaterial> GetMaterials()
        {
            return _materials;
        }

        #region PlistSerializable

        public Dictionary<string, object> Serialize()
        {
            List<object> materials = new List<object>();
            foreach (KeyValuePair<string, ClothesMaterial> kvp in _materials)
            {
                materials.Add(kvp.Value.Serialize());
            }

            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("Materials", materials);

            return data;
        }

        /// <summary>
        /// An empty dictionary means there is no saved state and leaves the materials as loaded.
        /// Otherwise "Materials" must exist, and saved entries whose "Name" matches no loaded
        /// material are ignored.
        /// </summary>
        public void Deserialize(Dictionary<string, object> data)
        {
            if (data.Count == 0)
            {
                return;
            }

            List<object> materialsData = (List<object>)data["Materials"];
            foreach (Dictionary<string, object> model in materialsData)
            {
                ClothesMaterial obj = GetMaterialByName((string)model["Name"]);
                if (obj != null)
                {
                    
                    obj.Deserialize(model);
                }
            }
        }

        #endregion
    }
}
