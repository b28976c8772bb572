/*
 * Shows the items of the controller's current hierarchy list as a grid of buttons, one per item,
 * which fades in the first time the screen gains focus. The shared list's CurrentScreenNumber
 * picks the level. At 0, tapping an item stores its index as SelectedItem, raises the level to 1
 * and opens another screen with the same ID, which takes its title from that subitem. At 1,
 * tapping passes the item to the list's selection delegate. Each button carries its item index in
 * its GameObject name.
 */
using System;
using System.Collections.Generic;

using Tween;

using UnityEngine;

public class ListMaterialScreen : GenericScreen
{
    /// <summary>
    /// SelectItemCallback strips this prefix from a button's name to get the item index, so
    /// "ListItem_3" maps to item 3.
    /// </summary>
    private static string ELEMENT_PREFIX = "ListItem_";
    [SerializeField]
    private GameObject _elementPrefab;
    [SerializeField]
    private Grid _grid;
    [SerializeField]
    private DragScrollView _scrollView;

    /// <summary>
    /// Makes InitMaterialItems fill the grid on the first OnFocus only, not again when focus
    /// returns.
    /// </summary>
    private bool _isInited = false;

    private HierarchyList _listMaterials;

    public override void Start()
    {
        base.Start();
        _listMaterials = App.Controller.currentHierachyList;
        ScreenID = "ListMaterialsScreen";

        // At level 1 the title comes from the subitem that was tapped on the level-0 screen below.
        if (_listMaterials.CurrentScreenNumber == 1)
        {
            HierarchyListItem subItem = _listMaterials.Subitems[_listMaterials.SelectedItem];
            ApplyTitle(subItem.Title);
        }
        else
        {
            ApplyTitle(_listMaterials.Title);
        }

        SetShowGoods(false);
        SetShowExp(false);

        onClosedByBack += OnCloseByBack;
    }

    /// <summary>
    /// Title order of preference: the given title, then the existing _screenName, then the default
    /// screen-name constant.
    /// </summary>
    private void ApplyTitle(String newtitle)
    {
        String scrName = ScreenNames.LIST_MATERIAL_SCREEN;

        if (!String.IsNullOrEmpty(newtitle))
        {
            scrName = newtitle;
        }
        else if (!String.IsNullOrEmpty(_screenName))
        {
            scrName = _screenName;
        }

        setScreenName(scrName);
    }

    private void InitMaterialItems()
    {
        if (_isInited)
        {
            return;
        }

        _isInited = true;

        List<HierarchyListItem> itemsList = _listMaterials.GetCurrentItems();

        for (int i = 0; i < itemsList.Count; i++)
        {
            GameObject itemGO = GameObject.Instantiate(_elementPrefab) as GameObject;
            itemGO.name = ELEMENT_PREFIX + i;
            itemGO.transform.parent = _grid.transform;

            exSpriteFont text = itemGO.transform.Find("title").GetComponent<exSpriteFont>();

            text.text = Utilities.WrappedText(itemsList[i].Title, 210, text);

            GenericImagePreview preview = itemGO.GetComponentInChildren<GenericImagePreview>();
            preview.Image = itemsList[i].Image;
            preview.ScaleType = PreviewScaleTypeEnum.GlobalTextureScale;

            // For each child, a price or badge child is hidden first and ShowItemBadge may then
            // re-enable it, so only the child named after the item's badge stays visible.
            foreach (Transform element in itemGO.transform)
            {
                if (element.name == "Price" || element.name == "Sale" || element.name == "Ruler" || element.name == "Bonus")
                {
                    element.gameObject.SetActive(false);
                }
                ShowItemBadge(element.gameObject, itemsList[i].Bagde);
            }


            _grid.AddElement(itemGO.transform);

            itemGO.GetComponent<Button>().onClick += SelectItemCallback;
        }

        _grid.UpdateLayout();

        if (_listMaterials.CurrentScreenNumber == 1)
        {
            HierarchyListItem subItem = _listMaterials.Subitems[_listMaterials.SelectedItem];
            // The stored value is halved with integer division, so an InitiallyScrollToItem of 7
            // scrolls to 3.
            _grid.ScrollTo(subItem.InitiallyScrollToItem / 2);
        }

        // The grid starts fully transparent before the fade tween runs; the tween uses this screen
        // as its token so OnDestroy can cancel it.
        SetAlpha(0);

        MyTween.AddFloatTween(SetAlpha, EasingType.Linear, 1f, 0f, 1f, this, null);
    }

    private void SetAlpha(float newAlpha)
    {
        Utilities.SetAllExChildAlpha(_grid.gameObject, newAlpha);
        Utilities.SetAllCustomSpriteChildAlpha(_grid.gameObject, newAlpha);
    }

    private void OnCloseByBack()
    {
        // At level 0 the back action goes to the list owner's delegate, if one is set. At level 1
        // the shared level is reset to 0, so the level-0 screen underneath handles taps as a
        // first-level list again.
        if (_listMaterials.OnCloseByBackDelegate != null && _listMaterials.CurrentScreenNumber == 0)
        {
            _listMaterials.OnCloseByBackDelegate();
        }
        else if (_listMaterials.CurrentScreenNumber == 1)
        {
            _listMaterials.CurrentScreenNumber = 0;
        }
    }
    
    #region GenericScreen realization
    protected override void OnDestroy()
    {
        onClosedByBack -= OnCloseByBack;
        // Cancels any running fade tween so it stops calling SetAlpha on a grid that is being
        // destroyed.
        MyTween.CancelTweensByToken(this);

        base.OnDestroy();
    }

    private void ShowItemBadge(GameObject gameObject, HierarchyListBadge type)
    {
        switch (type)
        {
            case HierarchyListBadge.BadgeSale:
                if (gameObject.name == "Sale")
                {
                    gameObject.SetActive(true);
                }
                break;
            case HierarchyListBadge.BadgeRuler:
                if (gameObject.name == "Ruler")
                {
                    gameObject.SetActive(true);
                }
                break;
            case HierarchyListBadge.BadgeBonus:
                if (gameObject.name == "Bonus")
                {
                    gameObject.SetActive(true);
                }
                break;
        }
    }


    #endregion

    #region GridElement callbacks
    public void SelectItemCallback(Button button)
    {
        // Ignores a tap whose touch only stopped a scrolling motion.
        if (_scrollView.WasStoppedByTouch)
        {
            return;
        }

        String buttonName = button.name;
        // For the name "ListItem_12" this is Substring(9, 3), which parses to 12.
        int itemPos = int.Parse(buttonName.Substring(ELEMENT_PREFIX.Length, buttonName.Length - ELEMENT_PREFIX.Length));

        if (_listMaterials.CurrentScreenNumber == 0)
        {
            _listMaterials.SelectedItem = itemPos;
            _listMaterials.CurrentScreenNumber++;
            // The new screen reads SelectedItem and level 1 in its Start and InitMaterialItems.
            App.UI.ScreensManager.CreateScreen("ListMaterialsScreen");
        }
        else if (_listMaterials.CurrentScreenNumber == 1)
        {
            _listMaterials.OnSelectedItemInHierarchyListDelegate(_listMaterials.GetCurrentItems()[itemPos].Item);
        }
    }
    #endregion
    #region GenericScreen state changes callbacks

    public override void OnLostFocus()
    {
        // Hides the grid's renderers while another screen has focus; OnPreFocus makes them visible
        // again before focus returns.
        _grid.gameObject.SetAllRenderersVisibility(false);
        base.OnLostFocus();
    }

    public override void OnPreFocus()
    {
        base.OnPreFocus();
        _grid.gameObject.SetAllRenderersVisibility(true);
    }

    protected override void OnFocus()
    {
        base.OnFocus();
        InitMaterialItems();
    }
    #endregion
}
