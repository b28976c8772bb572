/*
 * Drives the persistent header, goods bar and footer that sit over the sliding screens. The
 * constructor finds the scene objects by name, hooks up button handlers, empties the experience
 * bar and records the resting Y positions that all later show/hide moves are computed from.
 * OnChangeScreen reads the new screen's flags and passes them to UpdateGUIVisibility, which tweens
 * the back, settings and hint buttons, the footer and the goods bar. UpdateGUI copies player
 * progress into the labels and animates the experience bar. ShowTimer and HideTimer swap the title
 * for a scratch countdown that SetRemainingScratchTime formats. IsActive switches input on the
 * header and goods buttons together, so popups can lock the whole bar at once.
 */
using UnityEngine;
using System;
using System.Collections;

public class MainGuiManager : IMainGuiManager
{
    /// <summary>
    /// Duration in seconds of every move tween started in ITweenMoveCoroutine.
    /// </summary>
    public const float AnimationTime = 0.4f;

	/// <summary>
	/// Fired when the client profile button has been clicked
	/// </summary>
	public event Action ClientProfileButtonClicked;

    #region Private fields

    /// <summary>
    /// Shown or hidden through IsClientProfileButtonVisible.
    /// </summary>
    private HeaderButtonAnimator _clientProfileButtonAnimator;
    /// <summary>
    /// The title and the scratch timer share one header slot: ShowTimer hides the title and
    /// HideTimer shows it again.
    /// </summary>
    private HeaderButtonAnimator _titleAnimator;

    private HeaderButtonAnimator _scratchTimerAnimator;
    private exSpriteFont _scratchTimerLabel;

	private IAppUI _appUI;

	private Button _backButton;
	private Button _hintButton;
	private Button _settingsButton;
    private Button _moneyGoodsButton;
    private Button _giftGoodsButton;

	/// <summary>
	/// Resting Y of the back button, captured once by Position. It is also the base for the
	/// settings button, because the two buttons take turns in the same slot.
	/// </summary>
	private float bakBtnPosY;

	private exSprite expBackground;
	
	private exSprite expProgress;

	private exSpriteFont expValueText;

	private exSprite footerBack;

	private GameObject footerCont;

	/// <summary>
	/// Resting Y positions of the footer, goods bar and hint button, also captured once by Position
	/// and never updated afterwards.
	/// </summary>
	private float footerPosY;

	private exSpriteFont giftsValue;

	private exSprite goodsBack;

	private GameObject goodsCont;

	private float goodsPosY;

	private exSprite headerBack;

	private GameObject headerBackBtn;

	private GameObject headerCont;

	private GameObject headerSettingsBtn;

	private GameObject hintBtn;

	private float hintBtnPosY;

	private GameObject leftBtns;

	private exSpriteFont levelValue;

	private exSpriteFont moneyValue;

	private GameObject pages;

	private GameObject rightBtns;

	private exSpriteFont titleMenu;

    /// <summary>
    /// Last seconds value written to the timer label. It starts at 0, so a first call with less
    /// than one second left leaves the label unchanged.
    /// </summary>
    private double _lastRemainingScratchTime;

    private bool _isActive = true;

    #endregion

	/// <summary>
	/// GameObject.Find returns null when a name is missing, so construction throws unless Header,
	/// Goods and Footer and every child path used in ValidateOpts exist in the scene.
	/// </summary>
	public MainGuiManager(IAppUI appUI)
	{
		_appUI = appUI;
		ValidateOpts();
	}

    /// <summary>
    /// World positions of the cash button, gift-card button and level label, converted to Vector2,
    /// which drops z.
    /// </summary>
    public Vector2 CashPosition
    {
        get { return _moneyGoodsButton.transform.position; }
    }

    public Vector2 GcPosition
    {
        get { return _giftGoodsButton.transform.position; }
    }

    public Vector2 SpPosition
    {
        get { return levelValue.transform.position; }
    }

    public bool IsActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            // The chained assignment gives the flag and the enabled state of all six buttons the
            // same value, including the scratch timer's child button.
            _isActive = 
            _giftGoodsButton.enabled =
            _moneyGoodsButton.enabled =
            _settingsButton.enabled =
            _hintButton.enabled =
            _backButton.enabled =
            _scratchTimerAnimator.ChildButton.enabled =
                value;
        }
    }

	/// <summary>
	/// Size and Position run only after every lookup has succeeded. Position must run before any
	/// UpdateGUIVisibility call, because the targets it computes are offsets from the positions
	/// captured here.
	/// </summary>
	private void ValidateOpts()
	{
		headerCont = GameObject.Find("Header");
		goodsCont = GameObject.Find("Goods");
		footerCont = GameObject.Find("Footer");
        _scratchTimerAnimator = headerCont.transform.Find("ScratchTimer").
            GetComponent<HeaderButtonAnimator>();

        _scratchTimerLabel = _scratchTimerAnimator.transform.Find("Button/Label").
            GetComponent<exSpriteFont>();

        leftBtns = headerCont.transform.Find("LeftButtons").gameObject;
        rightBtns = headerCont.transform.Find("RightButtons").gameObject;
		headerBackBtn = leftBtns.transform.Find("IconBack").gameObject;
		headerSettingsBtn = leftBtns.transform.Find("IconSettings").gameObject;
		_backButton = headerBackBtn.GetComponent<Button>();
		_settingsButton = headerSettingsBtn.GetComponent<Button>();
		hintBtn = rightBtns.transform.Find("IconHelp").gameObject;
		_hintButton = hintBtn.GetComponent<Button>();
		levelValue = goodsCont.transform.Find("LevelValue").GetComponent<exSpriteFont>();
		moneyValue = goodsCont.transform.Find("MoneyValue").GetComponent<exSpriteFont>();
		giftsValue = goodsCont.transform.Find("GiftsValue").GetComponent<exSpriteFont>();
        _moneyGoodsButton = moneyValue.transform.Find("MoneyBackground").GetComponent<Button>();
        _giftGoodsButton = giftsValue.transform.Find("GiftsBackground").GetComponent<Button>();
        _moneyGoodsButton.onClick += OnMoneyGoodsButton;
        _giftGoodsButton.onClick += OnGiftGoodsButton;
        _scratchTimerAnimator.ChildButton.onClick += OnScrathTimerButton;

		expValueText = footerCont.transform.Find("ExpValueText").GetComponent<exSpriteFont>();
		pages = footerCont.transform.Find("Pages").gameObject;
		expProgress = footerCont.transform.Find("ExpBar").GetComponent<exSprite>();
        _titleAnimator = headerCont.transform.Find("Title").GetComponent<HeaderButtonAnimator>();
        titleMenu = _titleAnimator.transform.Find("Label").GetComponent<exSpriteFont>();
        _clientProfileButtonAnimator = rightBtns.transform.Find("client profile button animator").GetComponent<HeaderButtonAnimator>();
        _clientProfileButtonAnimator.ChildButton.onClick += ClientProfileButton_onClick;
		Size();
		Position();
		_backButton.onClick += BackButton_onClick;
		_settingsButton.onClick += SettingsButton_onClick;
		_hintButton.onClick += HintButton_onClick;
		titleMenu.text = ScreenNames.MAIN_MENU_SCREEN;
	}

	private void ClientProfileButton_onClick(Button sender)
	{
		// The null check avoids invoking the event when nothing has subscribed.
		if (ClientProfileButtonClicked != null)
			ClientProfileButtonClicked();
	}

    private void OnMoneyGoodsButton(Button button)
    {
        // The same ScreenWasChanged guard is used by the main menu buttons, so no market list is
        // opened while it is set.
        if (App.UI.SlideMenu.ScreenWasChanged)
        {
            return;
        }

        App.Controller.MarketController.ShowMarketList(MarketController.GetMoreType.Coins);
    }

    private void OnGiftGoodsButton(Button button)
    {
        if (App.UI.SlideMenu.ScreenWasChanged)
        {
            return;
        }

        App.Controller.MarketController.ShowMarketList(MarketController.GetMoreType.GiftCards);
    }

    private void OnScrathTimerButton(Button button)
    {
        // Keeps a second NextGrandPrizeScreen from being stacked on top of itself.
        if (App.UI.ScreensManager.GetCurrentScreen().ScreenID == "NextGrandPrizeScreen")
            return;

        App.UI.ScreensManager.CreateScreen("NextGrandPrizeScreen");
    }

	public void OnChangeScreen(GenericScreen objectSlideTo)
	{
		// The page dots are refreshed first, from the current SlideMenu index.
		ChangePaginator();
		bool showHint = false;
		bool showGoods = false;
		bool showExp = false;
		
		bool showBack = true;
		
		showBack = objectSlideTo.CanGoBack;

		// A hint value of 0 or below means the screen has no hint, so the hint button stays
		// hidden.
		if (objectSlideTo.getHint() > 0)
		{
			showHint = true;
		}
		
		showGoods = objectSlideTo.getShowGoods();
		showExp = objectSlideTo.getShowExp();
		UpdateGUIVisibility(showBack, showHint, showGoods, showExp, objectSlideTo.getScreenName());
	}

    /// <summary>
    /// Negative input is clamped to 0, and changes smaller than one second are skipped. The label
    /// shows TimeSpan Hours, Minutes and Seconds: 3725.4 seconds gives 01:02:05. Whole days are not
    /// shown, so 90000 seconds gives 01:00:00.
    /// </summary>
    public void SetRemainingScratchTime(double secondsLeft)
    {
        if (secondsLeft<0)
        {
            secondsLeft = 0;
        }

        if (Math.Abs(_lastRemainingScratchTime - secondsLeft) < 1)
        {
            return;
        }

        _lastRemainingScratchTime = secondsLeft;

        var buffer = TimeSpan.FromSeconds(secondsLeft);

        var label = String.Format("{0:00}:{1:00}:{2:00}", buffer.Hours,buffer.Minutes,buffer.Seconds);

        _scratchTimerLabel.text = label;
    }

    public void PlayTimerAnimation(bool play)
    {
        if (play)
        {
            // Starts the animation only when it is not already playing, so calling this every
            // frame does not restart it. Stopping is unconditional.
            if (!_scratchTimerLabel.animation.isPlaying)
                _scratchTimerLabel.animation.Play();
        }
        else
        {
            _scratchTimerLabel.animation.Stop();
        }

    }

	public void UpdateGUI()
	{
		PlayerProgress ap = AppModel.Instance.PlayerProgress;
		levelValue.text = ap.Level.ToString();
		moneyValue.text = ap.Cash.ToString();
		giftsValue.text = ap.GiftCards.ToString();
		// A queued level-up fills the bar to full over 0.5 s, snaps it to 0 at 0.5 s, and grows it
		// to ExpProgress from 0.55 s. ExpProgress is used directly as the bar's x scale, and 1 is
		// the full bar.
		if (ap.LevelUpdateQueue > 0)
		{
			iTween.ScaleTo(expProgress.gameObject, iTween.Hash("x", 1, "easeType", iTween.EaseType.linear, "time", 0.5f));
			iTween.ScaleTo(expProgress.gameObject, iTween.Hash("x", 0, "easeType", iTween.EaseType.linear, "time", 0.01f, "delay", 0.5f));
			iTween.ScaleTo(expProgress.gameObject, iTween.Hash("x", ap.ExpProgress, "easeType", iTween.EaseType.linear, "time", 0.5f, "delay", 0.55f));
		}
		else
		{
			iTween.ScaleTo(expProgress.gameObject, iTween.Hash("x", ap.ExpProgress, "easeType", iTween.EaseType.linear, "time", 0.5f));
		}
		expValueText.text = ap.Experience + " SP";
	}

    public void ShowTimer()
    {
        // The timer is only shown while BonusRewardsManager.CanRun is true; otherwise the title
        // stays visible.
        if (AppModel.Instance.BonusRewardsManager.CanRun)
        {
            _scratchTimerAnimator.Show();
            
            _titleAnimator.Hide();
        }
    }

    public void HideTimer()
    {
        _scratchTimerAnimator.Hide();
        _titleAnimator.Show();
    }

	/// <summary>
	/// Moves the slide menu straight to the page, with no tween. The x position is the index times
	/// one page width (itemWidthWithGap times SLIDER_MENU_ITEM_COUNT), negated: index 2 with width
	/// W gives x = -2W.
	/// </summary>
	public void ShowScreenByIndex(int screenIndex)
	{
		float itemOffset = GlobalVars.itemWidthWithGap * GlobalVars.SLIDER_MENU_ITEM_COUNT;
		float newScreenOffset = screenIndex * -itemOffset;
		GameObject sliderMenu = GameObject.Find("SlideMenu");
		Vector3 sliderPos = sliderMenu.transform.position;
		sliderPos.x = newScreenOffset;
		sliderMenu.transform.position = sliderPos;
		// The page dots use this index only when the next OnChangeScreen calls ChangePaginator.
		_appUI.SlideMenu.CurrentSlideIndex = screenIndex;
	}

	private void Position()
	{
		// Because these are snapshots, UpdateGUIVisibility always computes targets from the
		// resting positions and not from the current ones, so repeated calls never add up their
		// offsets.
		bakBtnPosY = headerBackBtn.transform.position.y;
		hintBtnPosY = hintBtn.transform.position.y;
		footerPosY = footerCont.transform.position.y;
		goodsPosY = goodsCont.transform.position.y;
	}

	private void Size()
	{
		// The bar starts empty, with x scale 0, until UpdateGUI tweens it.
		expProgress.transform.localScale = new Vector3(0.0f, 1f,1f);
	}

	/// <summary>
	/// Перемещение полосок в сравнении с текущим состоянием экрана AppUI.SlideMenu.CurrentSlideIndex
	/// </summary>
	private void ChangePaginator()
	{
		int i = 0;
		// Children are counted in hierarchy order. The child at CurrentSlideIndex gets pageActive
		// and all the others get pagePassive, so any extra children stay passive.
		foreach (Transform child in pages.transform)
		{
			if (i == _appUI.SlideMenu.CurrentSlideIndex)
			{
				child.GetComponent<exSprite>().SetSprite("pageActive");
			}
			else if (i != _appUI.SlideMenu.CurrentSlideIndex)
			{
				child.GetComponent<exSprite>().SetSprite("pagePassive");
			}
			i++;
		}
	}

	private void BackButton_onClick(Button button)
	{
		// Passing true lets the current screen's Back() decide whether the slide back happens.
		_appUI.ScreensManager.BackScreen(true);
	}

	private void SettingsButton_onClick(Button button)
	{
		_appUI.ScreensManager.CreateScreen("OptionsScreen");
	}

	private void HintButton_onClick(Button button)
	{
		_appUI.ShowHint();
	}

	public void UpdateGUIVisibility(bool showBack, bool showHint, bool showGoods, bool showExp, string title)
	{
		// The title is clipped to 80 percent of the screen width.
		float maxWidth = MainCamera.Instance.ScreenRect.width * 0.8f;
		titleMenu.SetClippedText(title, maxWidth);
        
        // Back and settings share bakBtnPosY: the button that is shown moves 70 units below it and
        // the other stays at it. With showBack false, back stays at bakBtnPosY and settings goes
        // to bakBtnPosY - 70.
        float newBakBtnPosY = bakBtnPosY;
        float newSettBtnPosY = bakBtnPosY;
        if (showBack)
            newBakBtnPosY = bakBtnPosY - 70;
        else
            newSettBtnPosY = bakBtnPosY - 70;

        float newHintBtnPosY = hintBtnPosY;
        if (showHint)
            newHintBtnPosY = hintBtnPosY - 70;

        // The footer sits 90 units below its resting Y unless experience is shown. The goods bar
        // sits 120 units above its resting Y unless goods are shown.
        float newFooterPosY = footerPosY - 90;
        if (showExp)
            newFooterPosY = footerPosY;

        float newGoodsPosY = goodsPosY + 120;
        if (showGoods)
            newGoodsPosY = goodsPosY;

        // This class is not a MonoBehaviour, so the coroutine is hosted on the settings button.
        _settingsButton.StartCoroutine(ITweenMoveCoroutine(newBakBtnPosY, newSettBtnPosY, newHintBtnPosY,
            newFooterPosY, newGoodsPosY)); // fix iTween does not work with .ItweenMove in self scripts
	}

    /// <summary>
    /// Waits one frame, then moves all five elements to their targets over AnimationTime with
    /// easeOutSine.
    /// </summary>
    IEnumerator ITweenMoveCoroutine(float newBakBtnPosY, float newSettBtnPosY, float newHintBtnPosY, float newFooterPosY, float newGoodsPosY)
    {
        yield return null;

        iTween.MoveTo(headerBackBtn, 
            iTween.Hash("y", newBakBtnPosY, "easeType", iTween.EaseType.easeOutSine, "time", AnimationTime));
        iTween.MoveTo(headerSettingsBtn, 
            iTween.Hash("y", newSettBtnPosY, "easeType", iTween.EaseType.easeOutSine, "time", AnimationTime));
        iTween.MoveTo(footerCont, 
            iTween.Hash("y", newFooterPosY, "easeType", iTween.EaseType.easeOutSine, "time", AnimationTime));
        iTween.MoveTo(goodsCont, 
            iTween.Hash("y", newGoodsPosY, "easeType", iTween.EaseType.easeOutSine, "time", AnimationTime));
        iTween.MoveTo(hintBtn, 
            iTween.Hash("y", newHintBtnPosY, "easeType", iTween.EaseType.easeOutSine, "time", AnimationTime));
    }

    /// <summary>
    /// Expected that the button has to be shown not always
    /// </summary>
    public bool IsClientProfileButtonVisible
    {
        get
        {
            return _clientProfileButtonAnimator.IsVisible;
        }
        set
        {
            if (value)
                _clientProfileButtonAnimator.Show();
            else
                _clientProfileButtonAnimator.Hide();
        }
    }
}
