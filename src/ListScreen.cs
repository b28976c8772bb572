/*
 * Shows a two-level list read from App.Controller's current LayeredList: a row of category buttons
 * and, once a category is opened, a row of item buttons below a shrunken category row. On first
 * focus the category buttons are built and faded in. A category tap runs through
 * SelectCategoryCallback, then OpenSelectedCategory or ChangeCategory, then SelectCategory, which
 * calls the model's delegates and rebuilds and fades in the item buttons. Buttons carry their list
 * index in their GameObject name, and the click callbacks parse it back. The shared state
 * _currentCategoryIndex and _selectedModelIndex (-1 meaning none), together with
 * IsAnimationPlaying, gates taps and Back, and the Boutique_PortfolioForSale type adds a
 * production-level list that is shown after an item is picked.
 */
using System;
using System.Collections;
using Tween;
using UnityEngine;

public class ListScreen : GenericScreen
{
    #region Constants

    /// <summary>
    /// Item buttons are named this prefix plus their index in the opened category's Items, and
    /// SelectModelCallback parses the index back from the name, so "ListItem_3" selects Items[3].
    /// </summary>
    private const string ELEMENT_PREFIX = "ListItem_";

    /// <summary>
    /// Category buttons are named this prefix plus the category index; SelectCategoryCallback
    /// parses it, and SelectorShow finds each button by the path "Grid/" plus this name.
    /// </summary>
    private const string CATEGORY_PREFIX = "ListCategoryItem_";

    /// <summary>
    /// The number after this prefix is the index into AdditionalItems, not the position in the
    /// production grid, because InitProductionLevelsList skips some items.
    /// </summary>
    private const string PRODUCTION_LEVEL_PREFIX = "ProductionLevel_";

    /// <summary>
    /// An opened category shrinks the category row to 1 / 2.5 = 0.4 of its size, and
    /// GetCorrectedTopListPosition divides its x offset by the same factor.
    /// </summary>
    private const float CATEGORY_SCALE_COEF = 2.5f;

    #endregion
    #region Variables

    [SerializeField]
    private exSprite _backgroundSprite;

    [SerializeField] 
    private Button _bottomButton;
    [SerializeField]
    private GameObject _categoryPrefab;
    [SerializeField]
    private GameObject _elementPrefab;

    /// <summary>
    /// Set on the first OnFocus so the category buttons are built and faded in once, not each time
    /// focus returns.
    /// </summary>
    private bool _isInited;

    [SerializeField]
    private Transform _topListPositionDummy;
    [SerializeField]
    private Transform _middleListPositionDummy;
    [SerializeField]
    private Transform _bottomListPositionDummy;
    [SerializeField]
    private Transform _productionPositionDummy;

    [SerializeField]
    private DragScrollView _categoriesDraggableList;
    [SerializeField]
    private DragScrollView _elementsDraggableList;
    [SerializeField]
    private DragScrollView _productionDraggableList;

    [SerializeField]
    private Grid _categoryGrid;
    [SerializeField]
    private Grid _elementGrid;
    [SerializeField]
    private Grid _productionGrid;

    [SerializeField]
    private GameObject _productionLevelsPointer;

    /// <summary>
    /// Becomes true only when the slide-in tween finishes (ShowProductionLevelsAnimationComplete)
    /// and false as soon as a hide starts.
    /// </summary>
    private bool _productionLevelsListShowed;
    /// <summary>
    /// Set when focus is lost while the production list is showing; OnFocus clears it and shows the
    /// list again.
    /// </summary>
    private bool _productionLevelsListNeedToShow;

    private GameObject _signboard;
    private exSpriteFont _signboardText;

    private ListScreenType _currentListScreenType;
    private LayeredList _listModel;
    /// <summary>
    /// Index of the opened category, or -1 while the category row is full size;
    /// SetOpenedListCategoryIndex can preset it before the first focus.
    /// </summary>
    private int _currentCategoryIndex = -1;
    /// <summary>
    /// Index of the tapped item in the opened category, or -1; the production-list pointer,
    /// UpdateItemListAfterPurchase and the bottom button read it.
    /// </summary>
    private int _selectedModelIndex = -1;
    #endregion
    #region Constructor

    public ListScreen()
    {
        IsAnimationPlaying = false;
    }

    #endregion
    #region Private Properties

    /// <summary>
    /// Set true only by ChangeCategory's fade-out and cleared by SubListShowed or OnFocus; while
    /// true, category taps, item taps and Back are ignored.
    /// </summary>
    private bool IsAnimationPlaying { get; set; }

    #endregion
    #region Public Methods

    /// <summary>
    /// Only stores the index. InitCategories applies it through SetCategory on the first focus, so
    /// a call made after that shows nothing until the user opens a category.
    /// </summary>
    public void SetOpenedListCategoryIndex(int openedListCategoryIndex)
    {
        _currentCategoryIndex = openedListCategoryIndex;
    }

    public ListScreenType GetListScreenType()
    {
        return _currentListScreenType;
    }

    /// <summary>
    /// The model and the screen type are taken from App.Controller here, and every later method
    /// uses _listModel.
    /// </summary>
    public override void Start()
    {
        base.Start();

        _listModel = App.Controller.currentLayeredList;

        _currentListScreenType = App.Controller.GetCurrentListScreenType();

        // Closing by Back forwards to the model's close delegate; OnDestroy removes this handler.
        onClosedByBack += OnCloseByBack;
		
		ScreenID = "ListScreen";
		
		// Goods are shown before SetScreenParametersByType runs, because the PurchasePackage case
		// turns them off again.
		SetShowGoods( true );
        SetScreenParametersByType();
        SetShowExp(false);

        _bottomButton.label = _listModel.ButtonText;
        if (_listModel.IsButtonVisible)
        {
            _bottomButton.ShowAndEnable();
        }
        else
        {
            _bottomButton.Hide();
        }
        _bottomButton.onClick += OnBottomButtonClick;


        // Both objects are looked up by name in the scene, so objects named "Signboard" and
        // "SignboardText" must exist when Start runs.
        _signboard = GameObject.Find("Signboard");
        _signboardText = GameObject.Find("SignboardText").GetComponent<exSpriteFont>(); 
        // The signboard is deactivated before its text is set and is then activated only if the
        // model asks for it.
        _signboard.gameObject.SetActive(false);
        _signboardText.text = _listModel.SignboardText;
        _signboard.gameObject.SetActive(_listModel.IsSignboardVisible);
    }

    /// <summary>
    /// Creates one button per category. Atlas images use the category prefab with a sprite; other
    /// images use the element prefab with a GenericImagePreview, an optional title and badges. Each
    /// button is named CATEGORY_PREFIX plus its index.
    /// </summary>
    private void InitCategories()
    {
        for (int i = 0; i < _listModel.Categories.Count; i++)
        {
            var image = _listModel.Categories[i].Image;

            GameObject btn;
            // The image source picks the prefab, and the same test below picks how the button is
            // filled, so the two branches must stay in step.
            if (image.Source == GenericImage.ImageSource.Atlas)
            {
                btn = Instantiate(_categoryPrefab) as GameObject;
            }
            else
            {
                btn = Instantiate(_elementPrefab) as GameObject;
            }
            btn.name = CATEGORY_PREFIX + i;
            // The button is parented under the grid and registered with it, so that UpdateLayout
            // below can place it.
            btn.transform.parent = _categoryGrid.transform;

            btn.GetComponent<Button>().onClick += SelectCategoryCallback;

            _categoryGrid.AddElement(btn.transform);

            if (image.Source == GenericImage.ImageSource.Atlas)
            {
                // The selector starts hidden; SelectorShow turns it on later for the opened
                // category only.
                btn.transform.FindChild("selector").gameObject.SetActive(false);
                
				if (image.Source == GenericImage.ImageSource.Atlas)
                {
                    btn.transform.Find("imageSprite").GetComponent<exSprite>().SetSprite(_listModel.Categories[i].Image.ImageName);
                }
                else
                {
                    Debug.LogWarning("NOT IMPLEMENTED!");
                }
            }
            else
            {
                GenericImagePreview genericBackPrefab = btn.transform.Find("Background").GetComponent<GenericImagePreview>();
                genericBackPrefab.Image = image;

                // Only in one-layer mode is the preview forced to ScaleToFit; otherwise the
                // prefab's scale type is kept.
                if (_listModel.OneLayerOnly)
                {
                    genericBackPrefab.ScaleType = PreviewScaleTypeEnum.ScaleToFit;
                }

                if (_listModel.Categories[i].Title != null)
                {
                    exSpriteFont title = btn.transform.Find("title").GetComponent<exSpriteFont>();
                    // The title is wrapped to a width of 210 with the title font.
                    title.text = Utilities.WrappedText(_listModel.Categories[i].Title, 210f, title);
                }


                // Per child, the price, badge and selector objects are hidden first; ShowItemBadge
                // then re-enables at most the one child matching the category's badge. This order
                // on the same child is why only the matching badge ends up visible.
                foreach (Transform obj in btn.transform)
                {
                    if (obj.name == "PriceGiftCards" || obj.name == "PriceCoins" || obj.name == "Sale" || obj.name == "Bonus" || obj.name == "selector" || obj.name == "Ruler")
                    {
                        obj.gameObject.SetActive(false);

                    }

                    ShowItemBadge(obj.gameObject, _listModel.Categories[i].Bagde, _listModel.Categories[i].Price);

                    if (obj.name == "titleBackgroud")
                    {
                        // The title background is shown only when the category has a title.
                        obj.gameObject.SetActive(null != _listModel.Categories[i].Title);
                    }
                }
                
            }
        }

        // Layout and the initial scroll run after every button has been added, so the grid
        // positions the whole row at once.
        _categoryGrid.UpdateLayout();
        _categoryGrid.ScrollTo(_listModel.InitiallyScrollToCategory);

        // A preset index opens that category directly in its final layout, without the shrink
        // animation.
        if (_currentCategoryIndex >= 0)
        {
            SetCategory(_currentCategoryIndex);
        }

    }

    /// <summary>
    /// Jumps straight to the opened-category layout with the same scale and positions that
    /// ShowElementsUpdate ends on, with no tween.
    /// </summary>
    public void SetCategory(int categoryIndex)
    {
		// For an empty category this shows a warning popup, clears the preset index and leaves the
		// screen unchanged.
		if ( !CheckHaveItemsInCategory(categoryIndex) )
		{
			_currentCategoryIndex = -1;
			return;
		}
		
		// Dragging of the shrunken category row is turned off. SelectCategory does the same, and
		// BackToCategoryAnimationComplete turns it back on.
		_categoriesDraggableList.enabled = false;
        SelectCategory(categoryIndex);
        _categoriesDraggableList.transform.localScale = Vector3.one / CATEGORY_SCALE_COEF;
        _categoriesDraggableList.transform.localPosition = GetCorrectedTopListPosition();
        _elementsDraggableList.transform.localPosition = _middleListPositionDummy.localPosition;
    }

    /// <summary>
    /// Hides both rows and stops item dragging while another screen has focus. The production list
    /// is hidden with needClearIndex false, so _selectedModelIndex survives for OnFocus to place
    /// the pointer over the same item.
    /// </summary>
    public override void OnLostFocus()
    {
        base.OnLostFocus();

        // Category dragging is toggled on focus only in one-layer mode; in two-layer mode, opening
        // and closing a category controls it.
        if (_listModel.OneLayerOnly)
        {
            _categoriesDraggableList.enabled = false;
        }

        _categoriesDraggableList.gameObject.SetAllRenderersVisibility(false);
        _elementsDraggableList.gameObject.SetAllRenderersVisibility(false);
        _elementsDraggableList.enabled = false;

        if (_productionLevelsListShowed)
        {
            HideProductionLevelsList(false);
            _productionLevelsListNeedToShow = true;
        }

    }

    public override void OnPreFocus()
    {
        base.OnPreFocus();
    }

    protected override void OnFocus()
    {
        base.OnFocus();
        // Clears any fade lock left from before focus was lost, so taps and Back work again.
        IsAnimationPlaying = false;

        if (!_isInited)
        {
            _isInited = true;
            InitCategories();
            SetCategoryListAlpha(0f);
            // iTween calls SetCategoryListAlpha by name on this GameObject with values from 0 to 1
            // over 0.8 s, so the method name must match this string.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f,
                "to", 1f,
                "time", 0.8f,
                "easetype", iTween.EaseType.linear,
                "onupdate", "SetCategoryListAlpha"));
        }

        if (_listModel.OneLayerOnly)
        {
            _categoriesDraggableList.enabled = true;
        }

        _categoriesDraggableList.gameObject.SetAllRenderersVisibility(true);
        _elementsDraggableList.gameObject.SetAllRenderersVisibility(true);
        _elementsDraggableList.enabled = true;

        // The item row fades in again every time focus returns, not only on the first focus.
        TweenAlphaFrom0To1();



        // The flag is cleared before the call so that the production list is restored only once.
        if (_productionLevelsListNeedToShow)
        {
            _productionLevelsListNeedToShow = false;
            ShowProductionLevelsList();
        }

    }

    private void OnCloseByBack()
    {
        if (_listModel.OnCloseByBackDelegate != null)
        {
            _listModel.OnCloseByBackDelegate.Invoke();
        }
    }

    protected override void OnDestroy()
    {
        onClosedByBack -= OnCloseByBack;
        if (_productionDraggableList != null)
        {
            // Cancels MyTween tweens that use the production list's transform as their token. The
            // null check also covers a list already destroyed after a production level was picked,
            // since Unity's comparison treats destroyed objects as null.
            MyTween.CancelTweensByToken(_productionDraggableList.transform);
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Sets the screen title from the list type. Boutique_PortfolioForSale also builds the
    /// production-level list, Design_CatalogueForCreation sets a hint and background,
    /// PurchasePackage uses the model's title and hides goods, and any unlisted type shows its enum
    /// name.
    /// </summary>
    private void SetScreenParametersByType()
    {
        switch (_currentListScreenType)
        {
            case ListScreenType.Boutique_PortfolioForSale:
                setScreenName("Current Portfolio");

                InitProductionLevelsList();
                break;
            case ListScreenType.Design_CatalogueForCreation:
                setScreenName("Catalogue");
                setHint((int)HintManager.HintType.Design);

                _backgroundSprite.SetSprite("list_background_design");
                break;
            case ListScreenType.Market:
                setScreenName("Market");
                break;
            case ListScreenType.Portfolio:
                setScreenName("Portfolio");
                break;
            case ListScreenType.Archive:
                setScreenName("Archived Collections");
                break;
            case ListScreenType.PackageList:
                setScreenName("Package");
                break;
            case ListScreenType.PurchasePackage:
                setScreenName(_listModel.Title);
                SetShowGoods( false );
                break;
            default:
                setScreenName(_currentListScreenType.ToString());
                break;
        }
    }

    /// <summary>
    /// Coroutine driven by a MyTween progress whose Value runs from 0 to 1 (see the
    /// AddCoroutineTween calls). The start values are captured once, then each frame the category
    /// row shrinks toward 0.4 and moves to the top while the item row moves to the middle. At Value
    /// 0.5 the scale is 0.7.
    /// </summary>
    private IEnumerator ShowElementsUpdate(MyFloatCoroutineTween.MyTweenProgress tweenProgress)
    {
        Vector3 startCatPos = _categoriesDraggableList.transform.localPosition;
        Vector3 startElPos = _elementsDraggableList.transform.localPosition;
        Vector3 startScale = _categoriesDraggableList.transform.localScale;
        while (tweenProgress.IsActive)
        {
            _categoriesDraggableList.transform.localScale = Vector3.Lerp(startScale, Vector3.one / CATEGORY_SCALE_COEF, tweenProgress.Value);
            // The top target is recomputed each frame because it depends on the category grid's
            // current position.
            _categoriesDraggableList.transform.localPosition = Vector3.Lerp(startCatPos, GetCorrectedTopListPosition(), tweenProgress.Value);
            _elementsDraggableList.transform.localPosition = Vector3.Lerp(startElPos, _middleListPositionDummy.localPosition, tweenProgress.Value);
            yield return null;
        }
    }

    /// <summary>
    /// Reverse of ShowElementsUpdate: the category row grows back to scale 1 at the middle position
    /// and the item row slides to the bottom dummy. Only the x scale is read, so the scale is
    /// treated as uniform.
    /// </summary>
    private IEnumerator ShowCategoriesUpdate(MyFloatCoroutineTween.MyTweenProgress tweenProgress)
    {
        Vector3 startCatPos = _categoriesDraggableList.transform.localPosition;
        Vector3 startElPos = _elementsDraggableList.transform.localPosition;
        float startScale = _categoriesDraggableList.transform.localScale.x;
        while (tweenProgress.IsActive)
        {
            _categoriesDraggableList.transform.localScale = Vector3.one * Mathf.Lerp(startScale, 1f, tweenProgress.Value);
            _categoriesDraggableList.transform.localPosition = Vector3.Lerp(startCatPos, _middleListPositionDummy.localPosition, tweenProgress.Value);
            _elementsDraggableList.transform.localPosition = Vector3.Lerp(startElPos, _bottomListPositionDummy.localPosition, tweenProgress.Value);
            yield return null;
        }
    }

    /// <summary>
    /// Returns true only when the screen should close. Input is ignored while animating. Otherwise
    /// one Back press hides an open production list, the next collapses an opened category
    /// (two-layer mode only), and the next disposes the model and closes.
    /// </summary>
    protected override bool OnBack()
    {
        // Back is refused while a fade runs or while MyTween reports pending tokens, so a
        // half-finished layout is never collapsed.
        if (IsAnimationPlaying || MyTween.TokenCount > 0)
        {
            return false;
        }
        if (_productionLevelsListShowed)
        {
            HideProductionLevelsList();
        }
        else if (_currentCategoryIndex >= 0 && !_listModel.OneLayerOnly)
        {
            _currentCategoryIndex = -1;
            SelectorShow(false);

            // The item buttons are cleared only when the collapse tween completes, so they stay
            // visible while sliding down.
            Action callback = BackToCategoryAnimationComplete;
            MyTween.AddCoroutineTween(ShowCategoriesUpdate, EasingType.Linear, 0.5f, 0f, 1f, oncomplete: callback);
            _elementsDraggableList.enabled = false;

            // For Archive lists the bottom button is hidden on collapse; SubListShowed can show it
            // again after the next category opens.
            if (_currentListScreenType == ListScreenType.Archive)
            {
                _bottomButton.Hide();
            }
        }
        else
        {
            _listModel.Dispose();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called by MyTween when the collapse finishes: category dragging resumes and the item buttons
    /// are removed.
    /// </summary>
    public void BackToCategoryAnimationComplete()
    {

        _categoriesDraggableList.enabled = true;
        ClearElements();
    }

    /// <summary>
    /// Shows the selector only on the button at _currentCategoryIndex; with -1, every selector is
    /// hidden. Every category button must have a "selector" child at that path, since the result is
    /// used without a check.
    /// </summary>
    public void SelectorShow(bool show)
    {
        for (int i = 0; i < _listModel.Categories.Count; i++)
        {
            var obj = _categoriesDraggableList.transform.Find("Grid/" + CATEGORY_PREFIX + i + "/selector").gameObject;
            if (i == _currentCategoryIndex)
            {
                obj.SetActive(show);
            }
            else
            {
                obj.SetActive(false);
            }
        }
    }

    #endregion
    
    #region Private Methods

    /// <summary>
    /// Fades the whole item row; iTween calls it by name as "SetAlpha".
    /// </summary>
    private void SetAlpha(float newAlpha)
    {
        _elementsDraggableList.gameObject.SetAllExChildAlpha(newAlpha);
        _elementsDraggableList.gameObject.SetAllCustomSpriteChildAlpha(newAlpha);
    }

    private void SetCategoryListAlpha(float newAlpha)
    {
        _categoriesDraggableList.gameObject.SetAllExChildAlpha(newAlpha);
        _categoriesDraggableList.gameObject.SetAllCustomSpriteChildAlpha(newAlpha);
    }

    /// <summary>
    /// Moves the top dummy's x left by the grid's local x plus half its ContentSize.x, divided by
    /// CATEGORY_SCALE_COEF. For a grid at x 100 with content width 800: (100 + 400) / 2.5 = 200 is
    /// subtracted.
    /// </summary>
    private Vector3 GetCorrectedTopListPosition()
    {
        Vector3 result = _topListPositionDummy.localPosition;
        result.x -= (_categoryGrid.transform.localPosition.x + _categoryGrid.ContentSize.x / 2f) / CATEGORY_SCALE_COEF;
        return result;
    }

    /// <summary>
    /// Ignored while any animation runs. From the full-size row it selects the category and, in
    /// two-layer mode, starts the 0.5 s shrink; with a category already open it hands over to
    /// ChangeCategory's cross-fade.
    /// </summary>
    private void OpenSelectedCategory(int categoryIndex)
    {
        if ( IsAnimationPlaying || MyTween.TokenCount > 0 ) 
        {
            Debug.Log( "IsAnimPlaying" );
            return;
        }

        if (_currentCategoryIndex < 0)
        {
            SelectCategory(categoryIndex);
            if(!_listModel.OneLayerOnly)
                MyTween.AddCoroutineTween(ShowElementsUpdate, EasingType.Linear, 0.5f, 0f, 1f);
        }
        else
        {
            ChangeCategory(categoryIndex);
        }
    }

    /// <summary>
    /// With no category open this defers to OpenSelectedCategory, which only calls back here when
    /// an index is set, so the two cannot loop. Otherwise the items fade out over 0.3 s, then
    /// iTween calls SelectCategory with categoryIndex, and its fade-in ends in SubListShowed, which
    /// releases IsAnimationPlaying.
    /// </summary>
    public void ChangeCategory(int categoryIndex)
    {
		if (_currentCategoryIndex == -1 )
		{
			OpenSelectedCategory(categoryIndex);
		}
        else
        {   
            IsAnimationPlaying = true;
	        iTween.ValueTo(gameObject, iTween.Hash(
	            "from", 1f,
	            "to", 0f,
	            "time", 0.3,
	            "easetype", iTween.EaseType.linear,
	            "onupdate", "SetAlpha",
	            "oncomplete", "SelectCategory",
	            "oncompleteparams", categoryIndex,
	            "oncompletetarget", gameObject ) );
        }
        
    }

    /// <summary>
    /// Public because iTween calls it by name. It locks category dragging, stops the category row's
    /// own iTween fade and hides the production list. In one-layer mode it only reports the
    /// category's item as a selection and leaves the item row empty.
    /// </summary>
    public void SelectCategory(int categoryIndex)
    {
        _categoriesDraggableList.enabled = false;
        _elementsDraggableList.enabled = true;
        App.Controller.AudioController.PlaySound(SoundCode.PageSwipe);
        iTween.Stop(_categoriesDraggableList.gameObject);

        if (_productionLevelsListShowed)
        {
            HideProductionLevelsList();
        }

        _currentCategoryIndex = categoryIndex;
        object item = _listModel.Categories[_currentCategoryIndex].Item;
        if (_listModel.OneLayerOnly)
        {
            if (_listModel.OnSelectedItemInLayeredListDelegate != null)
            {
                _listModel.OnSelectedItemInLayeredListDelegate.Invoke(item, null);
            }
            return;
        }

        if (_listModel.OnSelectedCategoryInLayeredListDelegate != null)
        {
            _listModel.OnSelectedCategoryInLayeredListDelegate.Invoke(item);
        }

        ClearElements();

        // All selectors are hidden here; FillAndDrawSublist then turns on the opened category's
        // selector only if that category has no title.
        if (_currentCategoryIndex > -1)
        {
            SelectorShow(false);
        }

        FillAndDrawSublist();

        // The new items start transparent and fade in over 0.8 s; SubListShowed then ends the
        // animation lock.
        SetAlpha(0f);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", 0.8f,
            "easetype", iTween.EaseType.linear,
            "onupdate", "SetAlpha",
            "oncomplete", "SubListShowed",
            "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Plain 0.8 s fade-in of the item row with no completion callback, so it does not touch
    /// IsAnimationPlaying.
    /// </summary>
    private void TweenAlphaFrom0To1()
    {
        SetAlpha(0f);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", 0.8,
            "easetype", iTween.EaseType.linear,
            "onupdate", "SetAlpha"));
    }

    private void ClearElements()
    {
        _elementGrid.RemoveAllElements();
    }

    /// <summary>
    /// Builds one button per item of the opened category, named ELEMENT_PREFIX plus k, with a
    /// ScaleToFit image, a title wrapped to width 210, and badges handled as for categories. It
    /// needs a valid _currentCategoryIndex.
    /// </summary>
    private void FillAndDrawSublist()
    {
        SelectorShow(null == _listModel.Categories[_currentCategoryIndex].Title);

        LayeredListCategory currentCategory = _listModel.Categories[_currentCategoryIndex];

        for (int k = 0; k < currentCategory.Items.Count; k++)
        {
            GameObject btn = Instantiate(_elementPrefab) as GameObject;
            btn.name = ELEMENT_PREFIX + k;
            btn.transform.parent = _elementGrid.transform;

            btn.GetComponent<Button>().onClick += SelectModelCallback;

            _elementGrid.AddElement(btn.transform);
		
			GenericImagePreview genericBackPrefab = btn.transform.Find("Background").GetComponent<GenericImagePreview>();
            genericBackPrefab.Image = currentCategory.Items[k].Image;
			genericBackPrefab.ScaleType = PreviewScaleTypeEnum.ScaleToFit;

            exSpriteFont title = btn.transform.Find("title").GetComponent<exSpriteFont>();
            title.text = Utilities.WrappedText(currentCategory.Items[k].Title, 210f, title);

            foreach (Transform obj in btn.transform)
            {
                if (  obj.name == "PriceGiftCards"
                   || obj.name == "PriceCoins"
                   || obj.name == "Sale"   
                   || obj.name == "Ruler"
                   || obj.name == "Bonus"
                   || obj.name == "selector")
                {
                    obj.gameObject.SetActive(false);
                }

                ShowItemBadge(obj.gameObject, currentCategory.Items[k].Bagde, currentCategory.Items[k].Price);
            }

        }

        // Layout runs after all item buttons are added, then the row scrolls to the category's
        // initial item.
        _elementGrid.UpdateLayout();
        _elementGrid.ScrollTo(currentCategory.InitiallyScrollToItem);
    }

    /// <summary>
    /// Runs at the end of SelectCategory's fade-in: it releases the input lock and shows the bottom
    /// button if the model asks for that after a group is chosen.
    /// </summary>
    public void SubListShowed()
    {
        IsAnimationPlaying = false;
        if (_listModel.IsNeedShowButtonAfterSelectingGroup)
        {
            _bottomButton.ShowAndEnable();
        }
    }

    /// <summary>
    /// Removes the selected item from the model and rebuilds the row, so the button names again
    /// match model positions. For items [A, B, C] with B selected, the result is [A, C] named
    /// ListItem_0 and ListItem_1. No fade follows, so the row stays at alpha 0 here.
    /// </summary>
    public void UpdateItemListAfterPurchase()
    {
        _listModel.Categories[_currentCategoryIndex].Items.RemoveAt(_selectedModelIndex);
        _selectedModelIndex = -1;

        ClearElements();
        FillAndDrawSublist();
        SetAlpha(0f);
    }
    
    /// <summary>
    /// Called once per child with the item's badge and price. It enables the child only if its name
    /// matches the badge: Sale, Ruler, Bonus for BadgeGiftCard, PriceGiftCards for BadgePrice,
    /// PriceCoins for BadgePurchaseCost. The price badges also write Price into their first
    /// exSpriteFont, and any other badge value shows nothing.
    /// </summary>
    private void ShowItemBadge(GameObject gameObject, LayeredListItemBadge type, int Price = 0)
    {
        switch (type)
        {
            case LayeredListItemBadge.BadgeSale:
                if (gameObject.name == "Sale")
                {
                    gameObject.SetActive(true);
                }
                break;
            case LayeredListItemBadge.BadgeRuler:
                if (gameObject.name == "Ruler")
                {
                    gameObject.SetActive(true);
                }
                break;
            case LayeredListItemBadge.BadgeGiftCard:
                if (gameObject.name == "Bonus")
                {
                    gameObject.SetActive(true);
                }
                break;
            case LayeredListItemBadge.BadgePrice:
                if (gameObject.name == "PriceGiftCards")
                {
                    gameObject.SetActive(true);
                    gameObject.GetComponentInChildren<exSpriteFont>().text = Price.ToString();
                }
                break;
            case LayeredListItemBadge.BadgePurchaseCost:
                if (gameObject.name == "PriceCoins")
                {
                    gameObject.SetActive(true);
                    gameObject.GetComponentInChildren<exSpriteFont>().text = Price.ToString();
                }
                break;
        }
    }

    /// <summary>
    /// Creates one production button per run of consecutive AdditionalItems with the same ItemTime,
    /// keeping the last item of each run. With times [60, 60, 3600], buttons are made for indices 1
    /// and 2, and each shows cost, "+" profit, and time as a value and unit.
    /// </summary>
    private void InitProductionLevelsList()
    {
        for (Int32 i = 0; i < _listModel.AdditionalItems.Count; i++)
        {
            if (i < _listModel.AdditionalItems.Count - 1
                && _listModel.AdditionalItems[i].ItemTime == _listModel.AdditionalItems[i + 1].ItemTime)
            {
                continue;
            }

            AdditionalListItem item = _listModel.AdditionalItems[i];

            Transform productionLevelItem = ((GameObject)Instantiate(ResourceHolder.Instance.ProductionLevelsItemPrefab)).transform;

            productionLevelItem.parent = _productionGrid.transform;
            _productionGrid.AddElement(productionLevelItem.transform);

            productionLevelItem.GetComponent<Button>().onClick += SelectProductionLevelsItemCallback;

            productionLevelItem.name = PRODUCTION_LEVEL_PREFIX + i;

            exSpriteFont priceText = productionLevelItem.Find("Price_value").GetComponent<exSpriteFont>();
            exSpriteFont profitText = productionLevelItem.Find("Profit_value").GetComponent<exSpriteFont>();
            exSpriteFont timeText = productionLevelItem.Find("Time_value").GetComponent<exSpriteFont>();
            exSpriteFont timeItem = productionLevelItem.Find("Time_text").GetComponent<exSpriteFont>();

            priceText.text = item.Cost.ToString();
            profitText.text = "+"+item.Profit.ToString();
            timeText.text = GetConvertedSalesTimeValue(item.ItemTime).ToString();
            timeItem.text = GetConvertedSalesTimeType(item.ItemTime);
        }

        _productionGrid.UpdateLayout();
    }

    /// <summary>
    /// Converts seconds to whole units: seconds below 60, minutes below 3600, hours otherwise.
    /// Integer division truncates before FloorToInt, so 150 gives 2 and 5400 gives 1.
    /// </summary>
    private int GetConvertedSalesTimeValue(int seconds)
    {
        int devider;
        if (seconds < 60)
        {
            devider = 1;
        }
        else if (seconds >= 60 && seconds < 3600)
        {
            devider = 60;
        }
        else
        {
            devider = 3600;
        }

        int result = Mathf.FloorToInt(seconds / devider);

        return result;
    }

    /// <summary>
    /// Unit label matching GetConvertedSalesTimeValue's thresholds: 59 gives "sec", 150 gives
    /// "min", exactly 3600 gives "hr", and 7200 gives "hrs".
    /// </summary>
    private string GetConvertedSalesTimeType(int seconds)
    {
        string result;
        if (seconds < 60)
        {
            result = "sec";
        }
        else if (seconds >= 60 && seconds < 3600)
        {
            result = "min";
        }
        else if (seconds == 3600)
        {
            result = "hr";
        }
        else
        {
            result = "hrs";
        }

        return result;
    }

    private void ShowProductionLevelsList()
    {
        // Once a production level was picked the list is destroyed and is not shown again.
        if (_productionDraggableList == null)
        {
            return;
        }
        // Grid child order matches item index because FillAndDrawSublist adds buttons in order, so
        // child _selectedModelIndex is the tapped button; the index must be valid here.
        float pointerPosition = _elementGrid.transform.GetChild(_selectedModelIndex).transform.position.x;
        // Shown only when the tapped button's world x lies inside the camera's screen rect. A
        // hidden list slides in over 0.5 s with the pointer snapped to that x; an already shown
        // list only glides its pointer there, unless the pointer is already moving. An off-screen
        // button hides the list.
        if(pointerPosition > MainCamera.Instance.ScreenRect.x 
            && pointerPosition < MainCamera.Instance.ScreenRect.x + MainCamera.Instance.ScreenRect.width)
        {
            if (!_productionLevelsListShowed)
            {
                MyTween.AddTranslationTween(_productionDraggableList.transform, _productionDraggableList.transform.localPosition, _productionPositionDummy.localPosition, EasingType.SinusoidalIn, 0.5f, ShowProductionLevelsAnimationComplete, true);
                _productionLevelsPointer.transform.position = new Vector3(pointerPosition, _productionLevelsPointer.transform.position.y, _productionLevelsPointer.transform.position.z);
            }
            else if (iTween.Count(_productionLevelsPointer) == 0)
            {
                iTween.MoveTo(_productionLevelsPointer, iTween.Hash("x", pointerPosition, "easeType", iTween.EaseType.easeInSine, "time", 0.5F));
            }

          
        }
        else
        {
            HideProductionLevelsList();
        }
    }

    /// <summary>
    /// The list is detached from its parent and, after sliding out, destroyed. Afterwards the field
    /// compares equal to null, which ShowProductionLevelsList and OnDestroy check.
    /// _selectedModelIndex is kept.
    /// </summary>
    private void HideProductionLevelsListAndDelete()
    {
        _productionDraggableList.transform.parent = null;

        HideProductionLevelsList(false, () => 
        {
            Destroy(_productionDraggableList.gameObject);
        });   
    }

    /// <summary>
    /// Stops dragging and any iTween on the list and pointer, then slides the list to the bottom
    /// dummy's world position over 0.5 s. It counts as hidden at once rather than when the slide
    /// ends, and needClearIndex false keeps the selected item.
    /// </summary>
    private void HideProductionLevelsList(bool needClearIndex = true, Action callback = null)
    {
        _productionDraggableList.enabled = false;
        iTween.Stop(_productionDraggableList.gameObject);
        iTween.Stop(_productionLevelsPointer);
        MyTween.AddTranslationTween(_productionDraggableList.transform, _productionDraggableList.transform.position, _bottomListPositionDummy.position, EasingType.SinusoidalIn, 0.5f, callback, false);
        _productionLevelsListShowed = false;
        if (needClearIndex)
        {
            _selectedModelIndex = -1;
        }
    }

    /// <summary>
    /// Called by MyTween when the slide-in ends; only then can the list be dragged and does Back
    /// treat it as open.
    /// </summary>
    public void ShowProductionLevelsAnimationComplete()
    {
        _productionDraggableList.enabled = true;
        _productionLevelsListShowed = true;
    }

    /// <summary>
    /// True when the category has at least one item; otherwise shows the "No images" warning popup
    /// and returns false.
    /// </summary>
    private bool CheckHaveItemsInCategory(int categoryIndex)
    {
        if ( _listModel.Categories[categoryIndex].Items.Count > 0 )
            return true;
		
		string description = "Sorry, images for this category haven't been downloaded yet!";
					
		Popup.ShowWarning("No images", description, string.Empty, null, true);

        return false;
    }

    /// <summary>
    /// Taps are ignored when the touch just stopped a drag on either list or while a fade runs. For
    /// Boutique_PortfolioForSale, a tap opens or moves the production list instead of reporting the
    /// item; other types report the item with a null second argument.
    /// </summary>
    public void SelectModelCallback(Button button)
    {
        if (_elementsDraggableList.WasStoppedByTouch || _categoriesDraggableList.WasStoppedByTouch || IsAnimationPlaying)
        {
            return;
        }

        string name = button.name;
        _selectedModelIndex = int.Parse(name.Substring(ELEMENT_PREFIX.Length, name.Length - ELEMENT_PREFIX.Length));
        object item = _listModel.Categories[_currentCategoryIndex].Items[_selectedModelIndex].Item;

        switch (_currentListScreenType)
        {
            case ListScreenType.Boutique_PortfolioForSale:
                ShowProductionLevelsList();
                break;
           

            default:
                if (_listModel.OnSelectedItemInLayeredListDelegate != null)
                {
                    _listModel.OnSelectedItemInLayeredListDelegate.Invoke(item, null);
                }
                break;
        }
    }

    /// <summary>
    /// Passes the opened category's item and the selected item, each null when its index is out of
    /// range, and calls setCleared(true) before the delegate.
    /// </summary>
    private void OnBottomButtonClick(Button button)
    {
        if (_listModel.OnBottomButtonClickDelegate != null)
        {
            object c = null;
            object m = null;
            if (_currentCategoryIndex > -1 && _currentCategoryIndex < _listModel.Categories.Count)
            {
                c = _listModel.Categories[_currentCategoryIndex].Item;
                if (_selectedModelIndex > -1 && _selectedModelIndex < _listModel.Categories[_currentCategoryIndex].Items.Count)
                {
                    m = _listModel.Categories[_currentCategoryIndex].Items[_selectedModelIndex].Item;
                }
            }

            setCleared(true);
            _listModel.OnBottomButtonClickDelegate.Invoke(c, m);
        }
    }

    /// <summary>
    /// Checks the chosen production level's Cost against the player's cash. If the cash is lower,
    /// it shows the get-more-coins popup and hides the list; otherwise it destroys the list, so it
    /// never appears again, and reports the design item together with the production item.
    /// </summary>
    private void SelectProductionLevelsItemCallback(Button button)
    {
        string name = button.name;
        int productionLevelsItemIndex = int.Parse(name.Substring(PRODUCTION_LEVEL_PREFIX.Length, name.Length - PRODUCTION_LEVEL_PREFIX.Length));
        // Read before any hide call, because HideProductionLevelsList with its default argument
        // resets _selectedModelIndex to -1.
        object selectedDesignItem = _listModel.Categories[_currentCategoryIndex].Items[_selectedModelIndex].Item;
        object item = _listModel.AdditionalItems[productionLevelsItemIndex].Item;

        if (AppModel.Instance.PlayerProgress.Cash < _listModel.AdditionalItems[productionLevelsItemIndex].Cost)
        {
            string message = "You need more coins in\norder to produce this design.";
            App.Controller.MarketController.ShowGetMorePopup(MarketController.GetMoreType.Coins, message);
            HideProductionLevelsList();
            return;
        }

        HideProductionLevelsListAndDelete();

        if (_listModel.OnSelectedItemInLayeredListDelegate != null)
        {
            _listModel.OnSelectedItemInLayeredListDelegate.Invoke(selectedDesignItem, item);
        }
    }

    /// <summary>
    /// Empty categories are refused with a warning only in two-layer mode. Tapping the category
    /// that is already open does nothing, except in one-layer mode, where every tap reports the
    /// category's item again.
    /// </summary>
    private void SelectCategoryCallback(Button button)
    {
        if (IsAnimationPlaying)
        {
            return;
        }
        string name = button.name;
        int newCategoryIndex = int.Parse(name.Substring(CATEGORY_PREFIX.Length, name.Length - CATEGORY_PREFIX.Length));
        if (!_listModel.OneLayerOnly && !CheckHaveItemsInCategory(newCategoryIndex))
        {
            return;
        }

        if (_currentCategoryIndex != newCategoryIndex || _listModel.OneLayerOnly)
        {
            OpenSelectedCategory(newCategoryIndex);
        }
    }

    #endregion

}
