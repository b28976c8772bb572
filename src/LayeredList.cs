/*
 * Holds the data for a two-layer selection list: categories that each hold items, plus extra
 * entries, an optional bottom button and a signboard. Callers set delegate properties for category
 * selection, item selection, bottom-button clicks and closing by back. By default the button and
 * signboard are hidden, and scroll indices and item prices are -1.
 */
using System;
using System.Collections.Generic;

public class LayeredListItem
{
    public LayeredListItemBadge Bagde;

    public GenericImage Image;

    public object Item;

    public int Price;

    public bool PriceInGiftCards;

    public string Tag;

    public string Title;

    public LayeredListItem()
    {
        Bagde = LayeredListItemBadge.BadgeNone;
        Price = -1;
    }
}

/// <summary>
/// Cost, ItemTime with its TimeUnit, and Profit are carried as given; nothing in these types reads
/// them.
/// </summary>
public class AdditionalListItem
{
    public object Item;
    public int Cost;
    public int ItemTime;
    public string TimeUnit;
    public int Profit;
}

public class LayeredListCategory : LayeredListItem
{
    public LayeredListCategory()
        : base()
    {
        InitiallyScrollToItem = -1;

        Items = new List<LayeredListItem>();
    }

    public int InitiallyScrollToItem { get; set; }

    /// <summary>
    /// Each category owns its items, and Dispose walks them to release their textures.
    /// </summary>
    public List<LayeredListItem> Items;
}

public class LayeredList : IDisposable
{
    public LayeredList()
    {
        Categories = new List<LayeredListCategory>();
        AdditionalItems = new List<AdditionalListItem>();

        InitiallyScrollToCategory = -1;
        OneLayerOnly = false;

        // Bottom button
        ButtonText = string.Empty;
        // Initial bottom button state
        IsButtonVisible = false;
        IsNeedShowButtonAfterSelectingGroup = false;

        // Signboard
        SignboardText = string.Empty;
        IsSignboardVisible = false;
    }

    public delegate void OnSelectedCategoryInLayeredList(object item);

    /// <summary>
    /// A default of null lets the delegate be called with only the selected item.
    /// </summary>
    public delegate void OnSelectedItemInLayeredList(object item, object additionalItem = null);

    public delegate void OnBottomButtonClick(object item = null, object additionalItem = null);

    public delegate void OnCloseByBack();

    public string Title { get; set; }

    public int InitiallyScrollToCategory { get; set; }


    public OnSelectedCategoryInLayeredList OnSelectedCategoryInLayeredListDelegate { get; set; }

    public OnSelectedItemInLayeredList OnSelectedItemInLayeredListDelegate { get; set; }

    public OnBottomButtonClick OnBottomButtonClickDelegate { get; set; }

    public OnCloseByBack OnCloseByBackDelegate { get; set; }

    public List<LayeredListCategory> Categories;

    public List<AdditionalListItem> AdditionalItems;

    public string ButtonText;

    public bool OneLayerOnly;

    public bool IsButtonVisible;

    /// <summary>
    /// This stores whether the bottom button should appear after a category is picked, separately
    /// from its initial visibility.
    /// </summary>
    public bool IsNeedShowButtonAfterSelectingGroup;

    public string SignboardText;

    public bool IsSignboardVisible;

    /// <summary>
    /// Image is dereferenced on every category and every item without a check, so each must be set
    /// before Dispose or it throws.
    /// </summary>
    public void Dispose()
    {
        foreach (var category in Categories)
        {
            category.Image.DestroyCachedTexture();

            foreach (var item in category.Items)
            {
                item.Image.DestroyCachedTexture();
            }
        }
    }

    /// <summary>
    /// The button defaults to hidden when only text is given.
    /// </summary>
    public void SetButton(string text, bool visible = false, bool isNeedShowButtonAfterSelectingGroup = false)
    {
        ButtonText = text;
        IsButtonVisible = visible;
        IsNeedShowButtonAfterSelectingGroup = isNeedShowButtonAfterSelectingGroup;
    }

    /// <summary>
    /// Unlike SetButton, the signboard defaults to visible.
    /// </summary>
    public void SetSignboard(string text, bool visible = true)
    {
        SignboardText = text;
        IsSignboardVisible = visible;
    }
}
