/*
 * Builds the view data for the game's list screens: two-level LayeredList objects for clothes
 * models, designed items, archived collections, packages and the market, and HierarchyList trees
 * for materials and decorations. Each builder walks its source collections in order and turns each
 * element into a category or item, copying its image and title and keeping the element itself in
 * Item so a selection can be traced back. The builders that sort use
 * SortClothesElementsForPremium, which puts premium inactive elements first when both compared
 * elements have a package, and then set the initial scroll index to the first element that is not
 * premium and inactive. Badges are set by consecutive if-blocks, so a later matching block
 * overwrites an earlier badge. Player, market and production data are read from AppModel.Instance
 * when each method runs.
 */
using System.Collections.Generic;
using Fashion;
using UnityEngine;

public class ListGenerator
{
    /// <summary>
    /// Must match the number of cases in the switch in CreateMarketList; any extra index would add
    /// a category with no Item, Image or Items set.
    /// </summary>
    private const int MARKET_CATEGORIES_COUNT = 3;

    /// <summary>
    /// Shared by the materials and decorations hierarchies as the icon of their fixed "All" and
    /// "New" entries; created once per type, not per call.
    /// </summary>
    private static GenericImage _allListButton = new GenericImage(@"DesignScreen/design-material-all-btn", GenericImage.ImageSource.Resource, string.Empty);
    private static GenericImage _newListButton = new GenericImage(@"DesignScreen/design-material-new-btn", GenericImage.ImageSource.Resource, string.Empty);

    /// <summary>
    /// When withBadges is false the item carries only the model, thumbnail and name. Badge
    /// assignment runs in this order, with later matches winning: ruler for inactive, sale for an
    /// on-sale premium package, purchase cost for an inactive priced model outside a premium
    /// package.
    /// </summary>
    public static LayeredListItem ConvertToLayeredListItem(ClothesModel model, bool withBadges = false)
    {
        LayeredListItem item = new LayeredListItem();
        item.Item = model;
        item.Image = model.ThumbnailImage;
        item.Title = model.Name;

        if (withBadges)
        {
            if (!model.Active)
            {
                item.Bagde = LayeredListItemBadge.BadgeRuler;
            }
            // Sale and purchase cost never both match, since one needs a premium package and the
            // other needs no package or a non-premium one; sale therefore only overwrites the
            // ruler.
            if (model.Package != null && model.Package.IsPremium && model.Package.OnSale)
            {
                item.Bagde = LayeredListItemBadge.BadgeSale;
            }

            // Example: an inactive, priced model with no package first gets BadgeRuler, then this
            // block replaces it with BadgePurchaseCost and fills Price with PurchaseCost.
            if (model.Package == null || !model.Package.IsPremium)
            {
                if (!model.Active && model.IsPriced())
                {
                    item.Price = model.PurchaseCost;
                    item.Bagde = LayeredListItemBadge.BadgePurchaseCost;
                }
            }
        }

        return item;
    }

     /// <summary>
     /// Designed items get no badges or price; SmallPreview is used as the image instead of a
     /// thumbnail.
     /// </summary>
     public static LayeredListItem ConvertToLayeredListItem(DesignedClothesItem model)
    {                                         
        return new LayeredListItem() { Item = model, Image = model.SmallPreview, Title = model.Name };
    }

    
    /// <summary>
    /// Produces one category per group, in group order, each holding that group's editable models
    /// after sorting, with badges applied.
    /// </summary>
    public static LayeredList CreateListByModelGroups(System.Collections.ObjectModel.ReadOnlyCollection<ClothesModelGroup> groups)
    {
        LayeredList modelList = new LayeredList();

        for (int i = 0; i < groups.Count; ++i)
        {
            ClothesModelGroup group = groups[i];

            LayeredListCategory category = new LayeredListCategory();
            category.Image = group.Image;

            // Sort category inside list
            List<ClothesModel> models = group.GetEditableClothesModels(true);
            models.Sort(SortClothesElementsForPremium);

            for(int j = 0; j < models.Count; ++j)
            {
                LayeredListItem item = ConvertToLayeredListItem(models[j], true);

                // The cast holds because item.Item was just set to a ClothesModel, and
                // ClothesModel must be a ClothesElement for the sort comparison to accept it.
                ClothesElement modelClothesElement = (ClothesElement)item.Item;
                Package modelPackage = modelClothesElement.Package;                
                
                // Only the first index whose element is not premium-and-inactive is kept, because
                // once set the value is no longer below zero. Since such elements sort first, this
                // skips the view past them; if every element is premium and inactive, no index is
                // assigned here.
                if ( ! (modelPackage != null && modelPackage.IsPremium && !modelClothesElement.Active) )
                {
                    if( category.InitiallyScrollToItem < 0 ) 
                    {
                        category.InitiallyScrollToItem = j;
                    }
                }

                category.Items.Add(item);
            }

            modelList.Categories.Add(category);
        }

        return modelList;
    }

    /// <summary>
    /// Unlike the ClothesModel overload, items keep the group's own order and receive no badges or
    /// scroll index.
    /// </summary>
    public static LayeredList CreateListByModelGroups(System.Collections.ObjectModel.ReadOnlyCollection<DesignedClothesGroup> groups)
    {
        LayeredList modelList = new LayeredList();

        for (int i = 0; i < groups.Count; ++i)
        {
            DesignedClothesGroup group = groups[i];

            LayeredListCategory category = new LayeredListCategory();
            category.Image = group.Image;

            // GetClothesItems() is called again on each pass for both the count and the indexed
            // read.
            for (int j = 0; j < group.GetClothesItems().Count; ++j)
            {
                category.Items.Add(ConvertToLayeredListItem(group.GetClothesItems()[j]));
            }

            modelList.Categories.Add(category);
        }

        return modelList;
    }

    
    /// <summary>
    /// Each archived collection becomes a titled category whose Item is the collection itself, with
    /// its items converted without badges.
    /// </summary>
    public static LayeredList CreateListByCollections(System.Collections.ObjectModel.ReadOnlyCollection<ArchivedCollection> collections)
    {
        LayeredList list = new LayeredList();

        for (int i = 0; i < collections.Count; ++i)
        {
            ArchivedCollection collection = collections[i];

            LayeredListCategory category = new LayeredListCategory();
            category.Title = collection.GetCollectionName();
            category.Image = collection.GetCollectionImage();
            category.Item = collection;

            for (int j = 0; j < collection.GetItems().Count; ++j)
            {
                category.Items.Add(ConvertToLayeredListItem(collection.GetItems()[j]));
            }

            list.Categories.Add(category);
        }

        return list;
    }

	/// <summary>
	/// Produces a flat list where each model is a category with no children.
	/// </summary>
	public static LayeredList CreateListCategoriesOnly(List<ClothesModel> models)
	{
		// The Sort call below reorders the caller's list in place, so the caller sees the sorted
		// order afterwards.
		LayeredList list = new LayeredList();
        list.OneLayerOnly = true;

        // Sort category inside list
        models.Sort(SortClothesElementsForPremium);

		for (int i = 0; i < models.Count; ++i)
		{
			ClothesModel model = models[i];

			LayeredListCategory category = new LayeredListCategory();
			category.Item = model;
			category.Image = model.ThumbnailImage;
			category.Title = model.Name;

            if (!model.Active)
            {
                category.Bagde = LayeredListItemBadge.BadgeRuler;
            }
            if (model.Package != null && model.Package.IsPremium && model.Package.OnSale)
            {
                category.Bagde = LayeredListItemBadge.BadgeSale;
            }
            if (model.Package == null || !model.Package.IsPremium)
            {
                if (!model.Active && model.IsPriced())
                {
                    category.Price = model.PurchaseCost;
                    category.Bagde = LayeredListItemBadge.BadgePurchaseCost;
                }
            }
            // The scroll target here is the first model with no package or a non-premium one,
            // whatever its Active state; this differs from the rule used for item lists.
            if (model.Package == null || !model.Package.IsPremium)
            {
                if( list.InitiallyScrollToCategory < 0 )
                {
                    list.InitiallyScrollToCategory = i;
                }
            }

			list.Categories.Add(category);
		}

		return list;
	}

    /// <summary>
    /// Starts from the designed-groups list and appends one AdditionalListItem per production level
    /// that is active at the player's current level.
    /// </summary>
    public static LayeredList CreateAdditionalList(System.Collections.ObjectModel.ReadOnlyCollection<DesignedClothesGroup> groups)
    {
        LayeredList list = CreateListByModelGroups(groups);
        
        ProductionLevelsManager productionLevelsManager = AppModel.Instance.ProductionLevelsManager;
        System.Collections.ObjectModel.ReadOnlyCollection<ProductionLevel> productionsLevels = 
            productionLevelsManager.GetActiveProductionLevels(AppModel.Instance.PlayerProgress.Level);

        for (int i = 0; i < productionsLevels.Count; ++i)
        {
            ProductionLevel productionLevel = productionsLevels[i];
            AdditionalListItem item = new AdditionalListItem();

            item.Item = productionLevel;
            // Mapping: ItemTime comes from SalesTime, Cost from ProductionCost and Profit from
            // SalesPrice.
            item.ItemTime = productionLevel.SalesTime;
            item.Cost = productionLevel.ProductionCost;
            item.Profit = productionLevel.SalesPrice;

            list.AdditionalItems.Add(item);
        }

        return list;
    }

    /// <summary>
    /// Lays out a package's content as one flat list: all clothes models first, then materials,
    /// then decorations, each element becoming a category without children.
    /// </summary>
    public static LayeredList CreatePackageList(Package package, bool withBadges = false, bool onlyPriceBadgeForClothes = false)
    {
        LayeredList list = new LayeredList();
        list.OneLayerOnly = true;

        System.Collections.ObjectModel.ReadOnlyCollection<ClothesModel> clothesModels = package.GetClothesModels();
        for (int i = 0; i < clothesModels.Count; ++i)
        {
            LayeredListCategory category = new LayeredListCategory();
            category.Item = clothesModels[i];
            category.Title = clothesModels[i].Name;
            category.Image = clothesModels[i].ThumbnailImage;

            if (withBadges && !clothesModels[i].Active)
            {
                category.Bagde = LayeredListItemBadge.BadgeRuler;
            }
            // Applies only to clothes models and does not look at Active, so a priced model gets
            // BadgePurchaseCost and Price even when active, replacing any ruler badge set just
            // above.
            if (onlyPriceBadgeForClothes && clothesModels[i].IsPriced())
            {
                category.Price = clothesModels[i].PurchaseCost;
                category.Bagde = LayeredListItemBadge.BadgePurchaseCost;
            }
            
            list.Categories.Add(category);
        }

        // Materials only ever get the ruler badge, and only when withBadges is set.
        System.Collections.ObjectModel.ReadOnlyCollection<ClothesMaterial> materials = package.GetMaterials();
        for (int i = 0; i < materials.Count; ++i)
        {
            LayeredListCategory category = new LayeredListCategory();
            category.Item = materials[i];
            category.Title = materials[i].Name;
            category.Image = materials[i].ThumbnailImage;

            if (withBadges && !materials[i].Active)
            {
                category.Bagde = LayeredListItemBadge.BadgeRuler;
            }
            
            list.Categories.Add(category);
        }

        // Decorations use PreviewImage rather than a thumbnail as their image.
        System.Collections.ObjectModel.ReadOnlyCollection<ClothesDecoration> decorations = package.GetDecorations();
        for (int i = 0; i < decorations.Count; ++i)
        {
            LayeredListCategory category = new LayeredListCategory();
            category.Item = decorations[i];
            category.Title = decorations[i].Name;
            category.Image = decorations[i].PreviewImage;

            if (withBadges && !decorations[i].Active)
            {
                category.Bagde = LayeredListItemBadge.BadgeRuler;
            }

            list.Categories.Add(category);
        }

        return list; 
    }

    /// <summary>
    /// Returns one more entry than there are currency packs: a free entry with Item -1, then one
    /// entry per pack with Item set to the pack's index. Example: with 3 packs the Item values are
    /// -1, 0, 1, 2.
    /// </summary>
    public static List<LayeredListItem> GetGiftCardsItemsList(GenericImage giftCardsImage)
    {
        string freeString = "Free";
        string giftCardsString = "Gift Cards";

        List<LayeredListItem> itemsList = new List<LayeredListItem>();

        LayeredListItem firstFreeItem = new LayeredListItem();
        firstFreeItem.Item = -1;
        firstFreeItem.Image = giftCardsImage;
        firstFreeItem.Title = freeString + " " + giftCardsString;
        itemsList.Add(firstFreeItem);
       
        CurrencyPacksManager currencyPacksManager = AppModel.Instance.CurrencyPacksManager;

        // The loop index is passed as the product ID, so packs are looked up by position from 0 up
        // to the pack count minus one.
        for (int i = 0; i < currencyPacksManager.GetCurrencyPacksCount(); ++i)
        {
            LayeredListItem item = new LayeredListItem();
            
            int giftCardsCount = currencyPacksManager.GetCurrencyPackByProductID(i).Amount;
            item.Item = i;
            item.Image = giftCardsImage;
            item.Title = giftCardsCount + " " + giftCardsString;

            itemsList.Add(item);
        }

        return itemsList;
    }

    /// <summary>
    /// One entry per conversion pack, with Item holding the pack index and a price badge showing
    /// the pack's Cost.
    /// </summary>
    public static List<LayeredListItem> GetCoinsItemsList(GenericImage coinsImage)
    {
        // The leading space is part of the suffix; 500 coins gives the title "500 Coins".
        string coinsString = " Coins";

        List<LayeredListItem> coinsItemsList = new List<LayeredListItem>();

        CurrencyPacksManager currencyPacksManager = AppModel.Instance.CurrencyPacksManager;

        for (int i = 0; i < currencyPacksManager.GetCurrencyConversionPacksCount(); ++i)
        {
            LayeredListItem item = new LayeredListItem();

            int coinsCount = currencyPacksManager.GetCurrencyConversionPackByProductID(i).GetCoinsCountForGivenGiftCards();
            item.Item = i;
            item.Image = coinsImage;
            // The pack is looked up again by the same index for its Cost; both reads use i.
            item.Price = currencyPacksManager.GetCurrencyConversionPackByProductID(i).Cost;
            item.Bagde = LayeredListItemBadge.BadgePrice;
            item.Title = coinsCount + coinsString;

            coinsItemsList.Add(item);
        }

        return coinsItemsList;
    }

    /// <summary>
    /// Lists only premium packages not yet purchased, in the order the manager returns them,
    /// marking those on sale.
    /// </summary>
    public static List<LayeredListItem> GetPackagesItemsList()
    {
        List<LayeredListItem> packagesItemsList = new List<LayeredListItem>();

        PackagesManager packagesManager = AppModel.Instance.FashionPackagesManager;

        System.Collections.ObjectModel.ReadOnlyCollection<Package> packages = packagesManager.GetPremiumNotPurchasedPackages();
        foreach (Package package in packages)
        {
            LayeredListItem item = new LayeredListItem();

            item.Item = package;
            item.Image = package.ThumbnailImage;
            item.Title = package.Name;

            if (package.OnSale)
            {
                item.Bagde = LayeredListItemBadge.BadgeSale;
            }

            packagesItemsList.Add(item);
        }

        return packagesItemsList;
    }

    /// <summary>
    /// Builds three categories whose Item is a MarketController.MarketCategory value, so the index
    /// i fixes the order Packages, Coins, Gift Cards.
    /// </summary>
    public static LayeredList CreateMarketList()
    {
        LayeredList list = new LayeredList();

        for (int i = 0; i < MARKET_CATEGORIES_COUNT; ++i)
        {
            LayeredListCategory category = new LayeredListCategory();

            // All three images are created on each pass even though only one is used by the chosen
            // case; the coins and gift card images are also handed on as the icon for every entry
            // in their category.
            GenericImage clothingPacksImage = new GenericImage(@"market-category-clothingpack", GenericImage.ImageSource.Atlas, string.Empty);
            GenericImage coinsImage = new GenericImage(@"market-pack-coins", GenericImage.ImageSource.Atlas, string.Empty);
            GenericImage giftCardsImage = new GenericImage(@"market-category-giftcards", GenericImage.ImageSource.Atlas, string.Empty);

            // Each case replaces category.Items outright with the list from the matching getter.
            switch (i)
            {
                case 0:                    
                    category.Item = MarketController.MarketCategory.Packages;
                    category.Image = clothingPacksImage;
                    category.Items = GetPackagesItemsList();
                    break;

                case 1:                    
                    category.Item = MarketController.MarketCategory.Coins;
                    category.Image = coinsImage;
                    category.Items = GetCoinsItemsList(coinsImage);
                    break;

                case 2:                    
                    category.Item = MarketController.MarketCategory.GiftCards;
                    category.Image = giftCardsImage;
                    category.Items = GetGiftCardsItemsList(giftCardsImage);
                    break;
            }

            list.Categories.Add(category);
        }

        return list;
    }
	
	/// <summary>
	/// Comparison for List.Sort. When both elements have a package it compares m2's flag with m1's,
	/// and since false orders before true, premium inactive elements go first. Example: m1 locked,
	/// m2 not gives false.CompareTo(true), which is negative, so m1 comes first.
	/// </summary>
	private static int SortClothesElementsForPremium(ClothesElement m1, ClothesElement m2)
    {
        // Two elements with equal flags compare as 0, so their relative order is left to the sort
        // and is not guaranteed.
        if(m1.Package != null && m2.Package != null)
        {
            bool m1Premium = m1.Package.IsPremium && !m1.Active;
            return (m2.Package.IsPremium && !m2.Active).CompareTo(m1Premium);
        }        
        // When either element has no package, names are compared in reverse, giving descending
        // order: "A" against "B" yields a positive result, placing "B" first.
        return m2.Name.CompareTo(m1.Name);
    }

    /// <summary>
    /// Returns the index of the first subitem that is not premium and inactive, or -1 for an empty
    /// list or one where every subitem is premium and inactive. Each subitem's Item must be a
    /// ClothesElement or the cast throws.
    /// </summary>
    private static int GetInitiallyScrollItemIndexElements(List<HierarchyListItem> items)
    {
        for( int j = 0 ; j < items.Count; ++j )
        {
            ClothesElement itemModelClothesElement = (ClothesElement)items[j].Item;
            Package itemModelPackage = itemModelClothesElement.Package;

            if ( ! (itemModelPackage != null && itemModelPackage.IsPremium && ! itemModelClothesElement.Active) )
            {
                return j;
            }
        }

        return -1;
    }
	
    /// <summary>
    /// Builds the materials tree: an "All" entry, a "New" entry, then one entry per filter, each
    /// holding sorted material subitems and an initial scroll index.
    /// </summary>
    public static HierarchyList GetMaterialsList()
    {
        HierarchyList list = new HierarchyList();
        list.Title = "Materials";
        list.Subitems = new List<HierarchyListItem>();

        ClothesMaterialsManager materialsManager = AppModel.Instance.MaterialsManager;

        // All
        HierarchyListItem hierarchyAll = new HierarchyListItem();
        string textAll = "All";
        hierarchyAll.Item = textAll;
        hierarchyAll.Title = textAll;
        hierarchyAll.Image = _allListButton;
        // A null trait is passed to ask for materials of every trait; the meaning of the true
        // argument is not visible here.
        List<ClothesMaterial> materialsAll = materialsManager.GetMaterialsByTrait(null, true);
        hierarchyAll.Subitems = GetMaterialsSubitemsList(materialsAll);

        int itemAllItemIndex = GetInitiallyScrollItemIndexElements(hierarchyAll.Subitems);

        hierarchyAll.InitiallyScrollToItem = itemAllItemIndex;

        list.Subitems.Add(hierarchyAll);

        // New
        HierarchyListItem hierarchyNew = new HierarchyListItem();
        string textNew = "New";
        hierarchyNew.Item = textNew;
        hierarchyNew.Title = textNew;
        hierarchyNew.Image = _newListButton;
        List<ClothesMaterial> materialsNew = materialsManager.GetNewMaterials();
        hierarchyNew.Subitems = GetMaterialsSubitemsList(materialsNew);

        int itemNewItemIndex = GetInitiallyScrollItemIndexElements(hierarchyNew.Subitems);

        hierarchyNew.InitiallyScrollToItem = itemNewItemIndex;

        list.Subitems.Add(hierarchyNew);

        // Each filter key is the trait name and the entry title; the value names the material
        // whose thumbnail serves as the filter's icon.
        Dictionary<string, string> filters = materialsManager.GetMaterialsFilters();
        foreach (KeyValuePair<string, string> entry in filters)
        {
            HierarchyListItem hierarchyFilters = new HierarchyListItem();
            hierarchyFilters.Item = entry.Key;
            hierarchyFilters.Title = entry.Key;

            ClothesMaterial material = materialsManager.GetMaterialByName(entry.Value);
            hierarchyFilters.Image = material.ThumbnailImage;

            List<ClothesMaterial> materialsFilters = materialsManager.GetMaterialsByTrait(new Trait(entry.Key), true);
            hierarchyFilters.Subitems = GetMaterialsSubitemsList(materialsFilters);

            hierarchyFilters.InitiallyScrollToItem = GetInitiallyScrollItemIndexElements(hierarchyFilters.Subitems);

            // Only filter entries are dropped when empty; "All" and "New" are always added,
            // possibly with no subitems and a scroll index of -1.
            if (hierarchyFilters.Subitems.Count > 0) // skip filters without materials
            {
                list.Subitems.Add(hierarchyFilters);
            }
        }

        return list;
    }

    /// <summary>
    /// Sorts the given list in place before converting it, so callers receive it reordered. Badges
    /// follow the same later-wins order as elsewhere: ruler, then sale, then bonus.
    /// </summary>
    public static List<HierarchyListItem> GetMaterialsSubitemsList(List<ClothesMaterial> subitemsMatrials)
    {
        subitemsMatrials.Sort(SortClothesElementsForPremium);

        List<HierarchyListItem> subitemsList = new List<HierarchyListItem>();

        foreach (ClothesMaterial material in subitemsMatrials)
        {
            // Until the tutorial is finished, inactive materials are left out, which also keeps
            // ruler badges from appearing while it runs.
            if ( ! AppModel.Instance.Tutorial.IsFinished && ! material.Active )
            {
                continue;
            }

            HierarchyListItem itemSubitems = new HierarchyListItem();
            itemSubitems.Item = material;
            itemSubitems.Title = material.Name;
            itemSubitems.Image = material.ThumbnailImage;

            if (!material.Active)
            {
                itemSubitems.Bagde = HierarchyListBadge.BadgeRuler;
            }

            if (material.Package != null && material.Package.IsPremium && material.Package.OnSale)
            {
                itemSubitems.Bagde = HierarchyListBadge.BadgeSale;
            }

            // Unlike clothes models, the bonus badge is given to any priced material outside a
            // premium package, active or not, and no Price is stored.
            if ( ! (material.Package != null && material.Package.IsPremium) )
            {
                if (material.IsPriced())
                {
                    itemSubitems.Bagde = HierarchyListBadge.BadgeBonus;
                }
            }

            subitemsList.Add(itemSubitems);
        }

        return subitemsList;
    }

    /// <summary>
    /// Mirrors GetMaterialsList for decorations, using PreviewImage for filter icons.
    /// </summary>
    public static HierarchyList GetDecorationsList()
    {
        HierarchyList list = new HierarchyList();
        list.Title = "Decorations & Prints";
        list.Subitems = new List<HierarchyListItem>();

        ClothesDecorationsManager decorationsManager = AppModel.Instance.DecorationsManager;

        // All
        HierarchyListItem hierarchyAll = new HierarchyListItem();
        string textAll = "All";
        hierarchyAll.Item = textAll;
        hierarchyAll.Title = textAll;
        hierarchyAll.Image = _allListButton;
        List<ClothesDecoration> decorationsAll = decorationsManager.GetDecorationsByTrait(null, true);
        hierarchyAll.Subitems = GetDecorationsSubitemsList(decorationsAll);
        
        int allItemIndex = GetInitiallyScrollItemIndexElements(hierarchyAll.Subitems);
        hierarchyAll.InitiallyScrollToItem = allItemIndex;

        list.Subitems.Add(hierarchyAll);

        // New
        HierarchyListItem hierarchyNew = new HierarchyListItem();
        string textNew = "New";
        hierarchyNew.Item = textNew;
        hierarchyNew.Title = textNew;
        hierarchyNew.Image = _newListButton;
        List<ClothesDecoration> decorationsNew = decorationsManager.GetNewDecorations();
        hierarchyNew.Subitems = GetDecorationsSubitemsList(decorationsNew);

        int newItemIndex = GetInitiallyScrollItemIndexElements(hierarchyNew.Subitems);
        hierarchyNew.InitiallyScrollToItem = newItemIndex;

        list.Subitems.Add(hierarchyNew);

        // Every filter is added here, including those whose trait has no decorations, unlike the
        // materials version.
        Dictionary<string, string> filters = decorationsManager.GetDecorationsFilters();
        foreach (KeyValuePair<string, string> entry in filters)
        {
            HierarchyListItem filtersHierarchy = new HierarchyListItem();
            filtersHierarchy.Item = entry.Key;
            filtersHierarchy.Title = entry.Key;

            // The extra false argument is passed to the decorations manager's lookup; its meaning
            // is not visible here.
            ClothesDecoration decoration = decorationsManager.GetDecorationByName(entry.Value, false);
            filtersHierarchy.Image = decoration.PreviewImage;

            List<ClothesDecoration> decorationsFilters = decorationsManager.GetDecorationsByTrait(new Trait(entry.Key), true);        

            List<HierarchyListItem> subitemDecorations = GetDecorationsSubitemsList(decorationsFilters);
            filtersHierarchy.Subitems = subitemDecorations;

            filtersHierarchy.InitiallyScrollToItem = GetInitiallyScrollItemIndexElements(filtersHierarchy.Subitems);
            // An empty filter keeps a scroll index of -1 from GetInitiallyScrollItemIndexElements.
            list.Subitems.Add(filtersHierarchy);
        }

        return list;
    }

    /// <summary>
    /// Same conversion and badge order as GetMaterialsSubitemsList, and it likewise sorts the
    /// caller's list in place, but no element is skipped while the tutorial is running.
    /// </summary>
    public static List<HierarchyListItem> GetDecorationsSubitemsList(List<ClothesDecoration> subitemsDecorations)
    {
        subitemsDecorations.Sort(SortClothesElementsForPremium);

        List<HierarchyListItem> subitemsList = new List<HierarchyListItem>();
        foreach (ClothesDecoration decoration in subitemsDecorations)
        {
            HierarchyListItem itemSubitems = new HierarchyListItem();
            itemSubitems.Item = decoration;
            itemSubitems.Title = decoration.Name;
            itemSubitems.Image = decoration.PreviewImage;

            if (!decoration.Active)
            {
                itemSubitems.Bagde = HierarchyListBadge.BadgeRuler;
            }

            if (decoration.Package != null && decoration.Package.IsPremium && decoration.Package.OnSale)
            {
                itemSubitems.Bagde = HierarchyListBadge.BadgeSale;
            }

            // A priced decoration outside a premium package ends with BadgeBonus even if it is
            // inactive, replacing the ruler badge set above.
            if ( ! (decoration.Package != null && decoration.Package.IsPremium) )
            {
                if (decoration.IsPriced())
                {
                    itemSubitems.Bagde = HierarchyListBadge.BadgeBonus;
                }
            }

            subitemsList.Add(itemSubitems);
        }

        return subitemsList;
    }
}
