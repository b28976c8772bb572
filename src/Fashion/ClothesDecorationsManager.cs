/*
 * Keeps the catalogue of decorations and their categories, keyed by name. LoadDecorationsFromPlist
 * builds each decoration from an expansion text file, and Deserialize then copies saved state onto
 * decorations already in the catalogue, so loading must come first or the saved entries are
 * ignored. Serialize writes the per-decoration state that Deserialize reads back. The query
 * methods filter the catalogue by trait, by the unlocked and active flags, or by the package of
 * the most recently unlocked item.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fashion
{
    public class ClothesDecorationsManager : IPlistSerializable
    {
        #region Instance Properties

        protected Dictionary<string, ClothesDecorationCategory> _categories = new Dictionary<string, ClothesDecorationCategory>();
        /// <summary>
        /// Maps a filter name to the name of the item whose image stands for that filter.
        /// </summary>
        protected Dictionary<string, string> _decorationsFilters = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by decoration name, which comes from the plist "title".
        /// </summary>
        protected Dictionary<string, ClothesDecoration> _decorations = new Dictionary<string, ClothesDecoration>();
        #endregion

        #region Instance Methods

        public IEnumerable<ClothesDecoration> AllDecorations
        {
            get
            {
                return _decorations.Values;
            }
        }

        public ClothesDecorationsManager()
        {

        }

        /// <summary>
        /// Writes only each decoration's ClothesElement state (name, flags, unlock time and cost),
        /// not the images, figures, colour or category loaded from the plist.
        /// </summary>
        public Dictionary<string, System.Object> Serialize()
        {
            List<System.Object> decorationsData = new List<System.Object>();
            foreach (KeyValuePair<string, ClothesDecoration> kvp in _decorations)
            {
                decorationsData.Add(kvp.Value.Serialize());
            }
            Dictionary<string, System.Object> data = new Dictionary<string, System.Object>();
            data.Add("Decorations", decorationsData);
            return data;
        }

        /// <summary>
        /// Empty data, as when there is no saved state, leaves the catalogue unchanged. Saved names
        /// that are not in the catalogue are skipped, because this lookup does not create entries.
        /// </summary>
        public void Deserialize(Dictionary<string, System.Object> data)
        {
            if (data.Count == 0)
            {
                return;
            }
            List<System.Object> decorationsData = (List<System.Object>)data["Decorations"];
            foreach (Dictionary<string, System.Object> decorationData in decorationsData)
            {
                ClothesDecoration currDecoration = GetDecorationByName((string)decorationData["Name"]);
                if (currDecoration != null)
                {
                    currDecoration.Deserialize(decorationData);
                }
            }
        }

        /// <summary>
        /// Adding a filter name that is already present throws.
        /// </summary>
        public bool LoadDecorationFiltersFromPlist(List<System.Object> filtersFromPlist)
        {
            foreach (Dictionary<string, System.Object> filtersData in filtersFromPlist)
            {
                string filterName = (string)filtersData["filter"];
                string nameOfItemForImage = (string)filtersData["itemForImage"];
                _decorationsFilters.Add(filterName, nameOfItemForImage);
            }
            return true;
        }

        /// <summary>
        /// Reads the given name plus ".txt" from the expansion. Each numeric field is cast directly
        /// to int, each listed trait is fetched or created by name, and a repeated title throws
        /// when it is added to the dictionary.
        /// </summary>
        public bool LoadDecorationsFromPlist(string filenameDesings)
        {
            Dictionary<string, System.Object> decorationsData = (Dictionary<string, System.Object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFromExpansion(filenameDesings + ".txt"));
            foreach (Dictionary<string, System.Object> allData in (List<System.Object>)decorationsData["decorations"])
            {
                String designName = (string)allData["title"];
                ClothesDecoration currDecoration = new ClothesDecoration(designName);
                currDecoration.Category = GetCategory((String)allData["category"], true);
                currDecoration.PurchaseCost = (int)allData["costToUse"];
                currDecoration.ProductionCost = (int)allData["productionCost"];
                currDecoration.ProductionTime = (int)allData["productionTime"];
                currDecoration.SalesPrice = (int)allData["salesPrice"];
                currDecoration.SalesTime = (int)allData["salesTime"];

                // color system
                string currDecorationColor = (string)allData["color"];
                currDecoration.ColorDecoration = TextureTools.ColorFromString(currDecorationColor);

                foreach (string currTraitName in (List<System.Object>)allData["traits"])
                {
                    currDecoration.AddTrait(AppModel.Instance.TraitsManager.GetTraitByName(currTraitName, true));
                }
                string filename = (string)allData["imagepath"];
                // Drops the last four characters, a three-letter extension with its dot, so
                // "bow.png" becomes "bow" and the image paths become "Decorations/bow" and
                // "Thumbnails/Decorations/bow".
                filename = filename.Substring(0, filename.Length - 4);
                currDecoration.FileName = filename;

                GenericImage currDecName = new GenericImage("Decorations/" + filename, GenericImage.ImageSource.Expansion, string.Empty);
                currDecoration.Image = currDecName;
                currDecName = new GenericImage("Thumbnails/Decorations/" + filename, GenericImage.ImageSource.Expansion, string.Empty);
                currDecoration.PreviewImage = currDecName;

                _decorations.Add(currDecoration.Name, currDecoration);
            }
            return true;
        }

        /// <summary>
        /// With autocreate, an unknown name gets a new default decoration that is added to the
        /// catalogue and is therefore also written by Serialize.
        /// </summary>
        public ClothesDecoration GetDecorationByName(String name, bool autocreate = false)
        {
            if (_decorations.ContainsKey(name))
            {
                return _decorations[name];
            }
            if (autocreate)
            {
                ClothesDecoration decoration = new ClothesDecoration(name);
                _decorations.Add(name, decoration);
                return decoration;
            }
            return null;
        }

        /// <summary>
        /// With no trait, returns every decoration, or only the unlocked ones when onlyUnlocked is
        /// set. With a trait, returns the unlocked decorations that carry a trait with the same
        /// name, matching by name rather than by reference.
        /// </summary>
        public List<ClothesDecoration> GetDecorationsByTrait(Trait traitCompare, bool onlyUnlocked = false)
        {
            List<ClothesDecoration> result = new List<ClothesDecoration>();
            foreach (KeyValuePair<string, ClothesDecoration> kvp in _decorations)
            {
                if (traitCompare == null)
                {
                    if (onlyUnlocked && !kvp.Value.Unlocked)
                        continue;
                    result.Add(kvp.Value);
                    continue;
                }
                ReadOnlyCollection<Trait> traits = kvp.Value.GetTraits();
                foreach (Trait trait in traits)
                {
                    if (trait.Name == traitCompare.Name)
                    {
                        if (!kvp.Value.Unlocked)
                            continue;
                        result.Add(kvp.Value);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Both filters are off by default, which gives the whole catalogue.
        /// </summary>
        public List<ClothesDecoration> GetEditableDecorations(bool onlyUnlocked = false, bool onlyActive = false)
        {
            List<ClothesDecoration> editableDecorations = new List<ClothesDecoration>();
            foreach (KeyValuePair<string, ClothesDecoration> kvp in _decorations)
            {
                if (onlyUnlocked && !kvp.Value.Unlocked)
                    continue;
                if (onlyActive && !kvp.Value.Active)
                    continue;
                editableDecorations.Add(kvp.Value);
            }
            return editableDecorations;
        }

        /// <summary>
        /// Sorts the unlocked decorations by UnlockedTime in ascending order and takes the last
        /// one, the most recently unlocked, then returns the editable decorations of its package.
        /// Returns null when nothing is unlocked or that decoration has no package.
        /// </summary>
        public List<ClothesDecoration> GetNewDecorations()
        {
            List<ClothesDecoration> editableDecorations = GetEditableDecorations(true, false);

            editableDecorations.Sort((ClothesDecoration t1, ClothesDecoration t2) => { return t1.UnlockedTime.CompareTo(t2.UnlockedTime); });

            if (editableDecorations.Count == 0)
            {
                return null;
            }

            Package package = editableDecorations[editableDecorations.Count - 1].Package;
            if (package == null)
            {
                return null;
            }

            return package.GetEditableDecorations();
        }

        /// <summary>
        /// Uses the same get-or-create rule as GetDecorationByName, but for categories.
        /// </summary>
        public ClothesDecorationCategory GetCategory(string name, bool autocreate = false)
        {
            if (_categories.ContainsKey(name))
            {
                return _categories[name];
            }
            if (autocreate)
            {
                ClothesDecorationCategory newCategory = new ClothesDecorationCategory(name);
                _categories.Add(name, newCategory);
                return newCategory;
            }
            return null;
        }

        /// <summary>
        /// Returns the manager's own dictionary, so any change the caller makes also changes the
        /// manager.
        /// </summary>
        public Dictionary<string, string> GetDecorationsFilters()
        {
            return _decorationsFilters;
        }
        #endregion
    }
}
