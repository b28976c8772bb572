/*
 * Describes a purchasable content pack: its store state and price, plus the lists of clothes
 * models, materials and decorations it contains. Store product identifiers are formed by appending
 * ProductID to a fixed prefix, and TryGetProductIdByStoreId reverses that. Serialize and
 * Deserialize cover only the name, premium, purchase, sale and price fields, so the content lists
 * are not saved.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.ObjectModel;

namespace Fashion
{
    public class Package
    {
        public const string StoreIdPrefix = "com.bratevel.storefront.pack._";
        private List<ClothesModel> _models = new List<ClothesModel>();
        private List<ClothesMaterial> _materials = new List<ClothesMaterial>();
        private List<ClothesDecoration> _decorations = new List<ClothesDecoration>();

        public Package(string name)
        {
            this.Name = name;
            this.IsPurchased = false;
            this.OnSale = false;
        }

        public string Name { get; set; }
        public bool IsPremium { get; set; }
        public double PremiumPrice { get; set; }
        public int ProductID { get; set; }
        public int LevelUnlocks { get; set; }
        public GenericImage ThumbnailImage { get; set; }
        public bool IsPurchased { get; set; }
        public bool OnSale { get; set; }

        /// <summary>
        /// For ProductID 12 this is the prefix followed by "12".
        /// </summary>
        public string StoreProductID { get { return string.Format("{0}{1}", StoreIdPrefix, ProductID); } }
        /// <summary>
        /// Returns false with productId 0 when the prefix is absent. Otherwise the remainder must
        /// parse as an int, or Int32.Parse throws.
        /// </summary>
        public static bool TryGetProductIdByStoreId(string storeId, out int productId)
        {
        	productId = 0;
            if (!storeId.StartsWith(StoreIdPrefix))
                return false;
            
            productId = Int32.Parse(storeId.Substring(StoreIdPrefix.Length));
            return true;
        }

        #region PlistSerializable

        public Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            
            data.Add("Name", Name);
            data.Add("IsPremium", IsPremium);
            data.Add("IsPurchased", IsPurchased);
            data.Add("OnSale", OnSale);
            data.Add("PremiumPrice", PremiumPrice);

            return data;
        }

        public void Deserialize(Dictionary<string, object> data)
        {
            // Name, IsPurchased and OnSale are required. IsPremium and PremiumPrice may be missing
            // and keep their current values.
            this.Name = (string)data["Name"];

            if (data.ContainsKey("IsPremium"))
            {
                this.IsPremium = (bool)data["IsPremium"];
            }
            
            this.IsPurchased = (bool)data["IsPurchased"];
            this.OnSale = (bool)data["OnSale"];

            // A saved price must be boxed as a double. A saved zero price on one specific package,
            // or a missing price on a premium package, is replaced by 0.99.
            if (data.ContainsKey("PremiumPrice"))
            {
                this.PremiumPrice = (double)data["PremiumPrice"];

                if (Name.Equals("Fall Fashion: Trending Prints") && PremiumPrice == 0)
                {
                    this.PremiumPrice = 0.99;
                }
            }
            else if (IsPremium && PremiumPrice == 0)
            {
                this.PremiumPrice = 0.99; // hack
            }
        }

        #endregion PlistSerializable

        #region Models

        public ReadOnlyCollection<ClothesModel> GetClothesModels()
        {
            return _models.AsReadOnly();
        }

        /// <summary>
        /// Returns the internal list itself, so callers' edits change the package contents;
        /// GetClothesModels gives a read-only view instead.
        /// </summary>
        public List<ClothesModel> GetEditableClothesModels()
        {
            return _models;
        }

        /// <summary>
        /// Returns a new list of the models not yet unlocked, in insertion order.
        /// </summary>
        public List<ClothesModel> GetEditableNotUnlockedClothesModels()
        {
            return _models.Where(m => !m.Unlocked).ToList();
        }

        public void AddClothesModel(ClothesModel model)
        {
            _models.Add(model);
        }
        #endregion Models

        #region Materials

        public ReadOnlyCollection<ClothesMaterial> GetMaterials()
        {
            return _materials.AsReadOnly();
        }

        /// <summary>
        /// Returns the live material list; GetNewMaterials in the materials manager hands this list
        /// to its callers.
        /// </summary>
        public List<ClothesMaterial> GetEditableMaterials()
        {
            return _materials;
        }

        public void AddMaterial(ClothesMaterial material)
        {
            _materials.Add(material);
        }

        #endregion Materials

        #region Decorations

        public ReadOnlyCollection<ClothesDecoration> GetDecorations()
        {
            return _decorations.AsReadOnly();
        }

        /// <summary>
        /// Returns the live decoration list, not a copy.
        /// </summary>
        public List<ClothesDecoration> GetEditableDecorations()
        {
            return _decorations;
        }

        public void AddDecorations(ClothesDecoration decor)
        {
            _decorations.Add(decor);
        }

        #endregion Decorations
    }
}
