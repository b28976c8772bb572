/*
 * Keeps the game's content packages by name and drives their unlocking. Packages are built from a
 * bundled plist that links each listed item name to the matching clothes model, material or
 * decoration. Saved state is then applied through Deserialize, which only updates packages already
 * present. On level-ups and purchases, non-premium packages get their items unlocked and activated
 * while premium ones are only unlocked, and a level-up choice turns the other same-level packages
 * premium.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fashion{
	public class PackagesManager : IPlistSerializable
	{
		/// <summary>
		/// Keyed by package title, which is the key both GetPackageByName and Deserialize look up.
		/// </summary>
		protected Dictionary<string, Package> _packages = new Dictionary<string, Package>();

		#region Data managment
		public Dictionary<string,object> Serialize()
		{
			var packages = new List<object>();
			foreach (var pair in _packages)
			{
				packages.Add(pair.Value.Serialize());
			}

			var result = new Dictionary<string, object>();
			result.Add("Packages", packages);

			return result;
		}

		public void Deserialize(Dictionary<string,object> data)
		{
			// Entries naming unknown packages are skipped, so packages must be loaded from the
			// plist before saved data is applied.
			var packages = (List<object>)data["Packages"];

			foreach (Dictionary<string,object> package in packages)
			{
				var packageObj = GetPackageByName((string)package["Name"]);
				if (packageObj != null)
				{
					packageObj.Deserialize(package);
				}
			}
		}
		#endregion

		public Package GetPackageByName(string name, bool autocreate = false)
		{
			// Without autocreate, an unknown name returns null. With it, a new package is stored
			// under that name and returned, so later calls give the same instance.
			if (_packages.ContainsKey(name))
			{
				return _packages[name];
			}
			else if(autocreate)
			{
				var package = new Package(name);
				_packages.Add(name, package);

				return package;
			}

			return null;
		}



		public ReadOnlyCollection<Package> GetNonPremiumPackages()
		{
			var noPremiumPacks = new List<Package>();

			foreach (var package in _packages.Values)
			{
				if (!package.IsPremium)
					noPremiumPacks.Add(package);
			}

			return noPremiumPacks.AsReadOnly();
		}

		public ReadOnlyCollection<Package> GetPremiumNotPurchasedPackages()
		{
			var noPremiumPacks = new List<Package>();

			foreach (var package in _packages.Values)
			{
				// Premium packages with no thumbnail are left out, along with purchased ones.
				if (package.IsPremium && package.ThumbnailImage != null && !package.IsPurchased)
					noPremiumPacks.Add(package);
			}

			return noPremiumPacks.AsReadOnly();
		}

		public ReadOnlyCollection<Package> GetPackagesForLevelUp(int level)
		{
			var noPremiumPacks = new List<Package>();
			
			foreach (var package in _packages.Values)
			{
				// Matches only non-premium packages whose unlock level equals the given level
				// exactly.
				if (!package.IsPremium && package.LevelUnlocks == level)
					noPremiumPacks.Add(package);
			}
			
			return noPremiumPacks.AsReadOnly();
		}

        public void ChoosePackageAfterLevelUp(Package package, int level)
        {
          
        }

        public void ProcessLevelEarned(int level)
	    {
            // Packages for other levels are skipped. At level 5, a non-premium package with
            // LevelUnlocks 5 has its items unlocked and activated with the unlock time updated,
            // while a premium one only has its items unlocked.
            foreach (var package in _packages.Values)
            {
                if (level != package.LevelUnlocks)
                {
                    continue;
                }

                if (!package.IsPremium)
                {
                    UnlockAndActivatePackage(package, updateUnlockedTime: true);
                }
                else
                {
                    UnlockPackage(package);
                }
            }
	    }

        public void ProcessPackagesForLevelUp(int level, Package selectedPackage)
        {
            // The chosen package is unlocked first. Every other non-premium package of that level
            // is then turned premium, and one premium package grant is reported to the Swrve
            // controller for each.
            UnlockAndActivatePackage(selectedPackage, updateUnlockedTime: true);
            var packages = GetPackagesForLevelUp(level);
            foreach (var package in packages)
            {
                if (package.Equals(selectedPackage))
                    continue;
                SwitchPackageToPremiun(package);
                App.Controller.SwrveController.CurrencyGiven("premiumPackage", 1);
            }
        }

        public void SwitchPackageToPremiun(Package package)
        {
            package.IsPremium = true;
            // Items are unlocked without being activated and their coin costs are zeroed; then a
            // fixed premium price is set.
            UnlockPackage(package, updateUnlockedTime: false);
            ClearPricesOfPackageItems(package);
            package.PremiumPrice = 0.99f;
        }

        public void PurchasePackage(Package package)
        {
            package.IsPurchased = true;
            package.OnSale = false;
            // Buying marks the package purchased, ends its sale and unlocks and activates all of
            // its items.
            UnlockAndActivatePackage(package, updateUnlockedTime: true);
        }

	    private void UnlockAndActivatePackage(Package package, bool updateUnlockedTime = false)
        {
            foreach (var clothesModel in package.GetClothesModels())
            {
                // Priced clothes models are only unlocked, so they stay inactive until bought.
                // Unpriced models, and all materials and decorations, are also activated.
                if (clothesModel.IsPriced())
                    clothesModel.Unlock(updateUnlockedTime);
                else
                    clothesModel.UnlockAndActivate(updateUnlockedTime);
            }
            
            foreach (var material in package.GetMaterials())
            {
                material.UnlockAndActivate(updateUnlockedTime);
            }

            foreach (var decoration in package.GetDecorations())
            {
                decoration.UnlockAndActivate(updateUnlockedTime);
            }
        }

        private void UnlockPackage(Package package, bool updateUnlockedTime = false)
        {
            foreach (var clothesModel in package.GetClothesModels())
            {
                clothesModel.Unlock(updateUnlockedTime);
            }

            foreach (var material in package.GetMaterials())
            {
                material.Unlock(updateUnlockedTime);
            }

            foreach (var decoration in package.GetDecorations())
            {
                decoration.Unlock(updateUnlockedTime);
            }
        }

        private void ClearPricesOfPackageItems(Package package)
        {
            foreach (var clothesModel in package.GetClothesModels())
            {
                clothesModel.PurchaseCost = 0;
            }

            foreach (var material in package.GetMaterials())
            {
                material.PurchaseCost = 0;
            }

            foreach (var decoration in package.GetDecorations())
            {
                decoration.PurchaseCost = 0;
            }
        }

        public void LoadPackagesFromPlist(string plistFilename)
        {
            // The plist text is read from resources and must contain a "packages" list. Each entry
            // creates or updates the package with its title.
            var data = (Dictionary<string, object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFileFromResources(plistFilename));

            var packages = (List<object>)data["packages"];

            foreach (Dictionary<string, object> item in packages)
            {
                LoadPackage(item);
            }
        }

        private void LoadPackage(Dictionary<string, object> item)
        {
            var package = GetPackageByName((string)item["title"], autocreate: true);

            package.IsPremium = true;
            // A package is premium unless the entry carries a "premium" flag. The casts require
            // premiumPrice to be a double and productID and level to be ints.
            if (item.ContainsKey("premium"))
            {
                package.IsPremium = (bool)item["premium"];
            }
            package.PremiumPrice = (double)item["premiumPrice"];
            package.ProductID = (int)item["productID"];

            package.LevelUnlocks = (int)item["level"];

            // Items must be linked before the thumbnail step, because a package with no thumbnail
            // name borrows its first item's image.
            LoadPackageItems(item, package);
            ProcessPremiumPackage(item, package);
        }

        private static void ProcessPremiumPackage(Dictionary<string, object> item, Package package)
        {
            var thumbnailName = (string)item["thumbnailImageName"];
            if (!thumbnailName.Equals(string.Empty))
            {
                // Drops the last four characters of the name, such as a .png extension, because
                // LoadTexture appends .png for expansion images.
                thumbnailName = thumbnailName.Substring(0, thumbnailName.Length - 4);

                package.ThumbnailImage = new GenericImage("RetinaThumbnails/" + thumbnailName,
                    GenericImage.ImageSource.Expansion);
            }
            else
            {
                // With no thumbnail name, the image falls back to the first clothes model, then
                // material, then decoration. A package with no items is left unchanged.
                if (package.GetClothesModels().Count > 0)
                {
                    package.ThumbnailImage = package.GetClothesModels()[0].ThumbnailImage;
                }
                else if (package.GetMaterials().Count > 0)
                {
                    package.ThumbnailImage = package.GetMaterials()[0].ThumbnailImage;
                }
                else if (package.GetDecorations().Count > 0)
                {
                    package.ThumbnailImage = package.GetDecorations()[0].Image;
                }
            }
		}

        private static void LoadPackageItems(Dictionary<string, object> item, Package package)
        {
            var itemNames = (List<object>)item["items"]; 

            // One name can match a model, a material and a decoration at once; each match is added
            // to the package and points back to it. Names that match nothing are ignored.
            foreach (string itemName in itemNames)
            {
                ClothesModel clothesModel = AppModel.Instance.ClothesModelManager.GetModelByName(itemName, autocreate: false);
                if (clothesModel != null)
                {
                    package.AddClothesModel(clothesModel);
                    clothesModel.Package = package;
                }
                
                var material = AppModel.Instance.MaterialsManager.GetMaterialByName(itemName);
                if (material != null)
                {
                    package.AddMaterial(material);
                    material.Package = package;
                }
          
                var decoration = AppModel.Instance.DecorationsManager.GetDecorationByName(itemName, autocreate: false);
                if (decoration != null)
                {
                    package.AddDecorations(decoration);
                    decoration.Package = package;
                }
            }
            
        }

        public Package GetPackageByProductId(int productId)
        {
            // Single throws unless exactly one package has this product id, both when none matches
            // and when several do.
            return _packages.Values.Single(package => package.ProductID == productId);
        }

        public Package GetPackagetByStoreProductId(string storeProductId)
        {
            int productId;
            // Returns null when the store id cannot be mapped to a product id.
            return Package.TryGetProductIdByStoreId(storeProductId, out productId) ? GetPackageByProductId(productId) : null;
        }
    }
}
