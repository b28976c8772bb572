/*
 * Keeps a stack of screens pushed on top of the slide menu. The last element of _actualListScreens
 * is the current screen; when the stack is empty, the current screen is the slide-menu page named
 * by GlobalVars.menusNames at the current slide index. Pushed screens are children of
 * ContentGroup, laid out one screen width apart, and navigation tweens ContentGroup (and SlideMenu
 * when there is only one pushed screen) by one width. SlideComplete finishes each move by
 * destroying the top screen on a back move, refocusing and compacting. IsBetweenScreens stays true
 * from SlideToScreen until SlideComplete, and while it is set BackScreen and swiping are refused.
 * A single static popup slot sits outside the stack and locks the main GUI while it is open.
 */
using System.Collections.Generic;
using System.Linq;
/**
 * This script will display screens based on the actual slid menu.
 * With inits and destroys based in the back button
 */

using UnityEngine;
using System;
using Tween;

public class ScreensManager : IScreensManager
{
    public ScreensManager()
    {
        _actualListScreens = new List<GameObject>();
        GenericScreen.Focused += OnScreenFocused;

        _groupCont = GameObject.Find("ContentGroup");
        _sliderMenu = GameObject.Find("SlideMenu");
        // One screen width is itemWidth times SLIDER_MENU_ITEM_COUNT. ContentGroup starts one
        // width right of the camera, so the first pushed screen, at local offset 0, only comes
        // into view after it slides.
        _groupCont.transform.position = new Vector3(Camera.mainCamera.transform.position.x + GlobalVars.itemWidth * GlobalVars.SLIDER_MENU_ITEM_COUNT, Camera.mainCamera.transform.position.y, _groupCont.transform.position.z);
    }

    public event Action<GenericScreenBase> ScreenFocused;
	
    public event Action<GenericScreen> onScreenUnfocused;

	private List<GameObject> _actualListScreens; // [SerializeField] as method param causes strange null on destroy

    public bool IsBetweenScreens { get; private set; }

    private bool NeedToRemoveHiddenScreen;

    private bool IsSwipeAllowedByCurrentScreen
    {
        get
        {
            bool isAllowed = true;
            GenericScreen currentScreen = GetCurrentScreen();
            if (currentScreen != null)
            {
                isAllowed = currentScreen.AllowSwipe;
            }

            return isAllowed;
        }
    }

    /// <summary>
    /// Allowed horizontal swipe flag
    /// </summary>
    public bool IsSwipeAllowed
    {
        get
        {
            // Swiping is allowed only with no pushed screens, no popup of either kind, no slide in
            // progress, no level-up panel and no hint, and only when both the tutorial and the
            // current screen permit it.
            return _actualListScreens.Count == 0 &&
                (
                    BasicPopup.CurrentPopup == null && _popupScreen == null 
                    && IsSwipeAllowedByTutorial && IsSwipeAllowedByCurrentScreen && !IsBetweenScreens 
                    && !App.UI.LevelUpPanel.IsVisible && !App.UI.IsHintOnScreen
                );
        }
    }
    
    private bool IsSwipeAllowedByTutorial
    {
        get
        {
            // Once the tutorial is finished it never blocks swiping; before that, the current step
            // decides.
            if (AppModel.Instance.Tutorial.IsFinished)
                return true;

            return AppModel.Instance.Tutorial.CurrentStep.IsSwipeAllowed;
        }
    }

	/// <summary>
	/// -1 means forward, 1 means back, and it is reset to 0 after a back slide completes.
	/// </summary>
	private int _direction;

    /// <summary>
    /// Static, so the single popup slot is shared by every ScreensManager instance.
    /// </summary>
    private static GameObject _popupScreen;

	private GameObject _groupCont;

	private GameObject _sliderMenu;

    public GameObject PopupScreen
    {
        get { return _popupScreen; }
    }

	public bool IsScreensInStack()
	{
		return _actualListScreens.Count > 0;
	}

	public GenericScreen GetCurrentScreen()
	{
		if (_actualListScreens.Count == 0)
		{
			return GameObject.Find(GlobalVars.menusNames[App.UI.SlideMenu.CurrentSlideIndex]).GetComponent<GenericScreen>();
		}
		return _actualListScreens[_actualListScreens.Count - 1].GetComponent<GenericScreen>();
	}

	public GenericScreen GetScreenByIndex(int index, bool fromEnd = false)
	{
		if (fromEnd)
		{
			// Counting from the end, index 0 is the top screen, and an index past the bottom
			// returns null. Without fromEnd, an index out of range makes the List indexer throw.
			int i = _actualListScreens.Count - 1 - index;
			if (i < 0)
			{
				return null;
			}
			return _actualListScreens[i].GetComponent<GenericScreen>();
		}
		return _actualListScreens[index].GetComponent<GenericScreen>();
	}

	public void BackScreen(bool isCanceled = false)
	{
		// Ignored while a slide is running. On the cancel path, Back() returning false vetoes the
		// slide, but the sound has already played by then.
		if (App.UI.ScreensManager.IsBetweenScreens)
		{
			return;
		}
		App.Controller.AudioController.PlaySound(SoundCode.PopupIsShown);
		if (isCanceled)
		{
			if (GetCurrentScreen().Back())
			{
				SlideToScreen(false);
			}
		}
		else
		{
			SlideToScreen(false);
		}
	}

	public void DestroyPreviousScreens(int count = 1)
	{
		// Marks the count screens just below the top as cleared: with four screens and count 2,
		// indices 2 and 1 are marked. At least two screens are required, and a count above Count -
		// 1 gives a negative index, which throws. ClearUnusedScreens then removes the marked
		// screens.
		if (_actualListScreens.Count - 1 > 0)
		{
			for (int i = 1; i < count + 1; i++)
			{
				int index = _actualListScreens.Count - 1 - i;

				GenericScreen gameObjectToRemove = _actualListScreens[index].GetComponent<GenericScreen>();
				gameObjectToRemove.setCleared(true);
			}
		}
		ClearUnusedScreens();
	}

    /// <summary>
    /// Create new screen by id
    /// After creation the new screen will be focused
    /// </summary>
    public GenericScreen CreateScreen(string screenId)
	{
        // A missing prefab is logged and returns null with nothing changed.
        GameObject newScreen = ResourceHolder.Instance.GetScreenPrefab(screenId);
		if (newScreen == null)
		{
			Debug.LogError("Screen with name " + screenId + " not found.");
			return null;
		}

        // Unfocusing happens before the add, so the screen that loses focus is still the old top.
        UnfocusCurrentScreen();

        var screenWidth = GlobalVars.itemWidth * GlobalVars.SLIDER_MENU_ITEM_COUNT;
        // The new screen goes one width right of the current top: with two screens already pushed,
        // its offset is 2 widths.
        var offset = screenWidth * _actualListScreens.Count;
        var v = Vector3.right * offset;

        GameObject screen = Utilities.CreateObject(newScreen, _groupCont, v);
        screen.name = newScreen.name;
        _actualListScreens.Add(screen);
        SlideToScreen(true);

        return screen.GetComponent<GenericScreen>();
	}

    public GenericScreenBase CreateScreenPopup(string screenId)
    {
        if (_popupScreen != null)
        {
            Debug.LogError("ScreenPopup already exists");
            return null;
        }
        
        GameObject newScreen = ResourceHolder.Instance.GetPopupScreenPrefab(screenId);
        if (newScreen == null)
        {
            Debug.LogError("Screen popup with name " + screenId + " not found.");
            return null;
        }
        
        // The popup is placed under ContentGroup at the screen-rect centre, with z taken from its
        // ZPosition. ScreenFocused is raised for it directly, and the main GUI stays inactive
        // until DestroyScreenPopup.
        _popupScreen = Spawner.Instantiate<GameObject>(newScreen, _groupCont.transform, MainCamera.Instance.ScreenRect.center, false);
        GenericScreenBase genericScreen = _popupScreen.GetComponent<GenericScreenBase>();
        genericScreen.name = newScreen.name;
        Vector3 pos = genericScreen.Position;
        pos.z = genericScreen.ZPosition;
        genericScreen.Position = pos;
        UnfocusCurrentScreen();
        
        if (ScreenFocused != null)
            ScreenFocused(genericScreen);

        App.UI.MainGuiManager.IsActive = false;
                
        return genericScreen;
    }

    public void DestroyScreenPopup()
    {
        UnityEngine.Object.Destroy(_popupScreen);
        _popupScreen = null;
        
        App.UI.MainGuiManager.IsActive = true;
        FocusCurrentScreen();
    }
    
    /// <summary>
    /// Slides ContentGroup one width left and sets NeedToRemoveHiddenScreen, so SlideComplete
    /// destroys the top screen and moves ContentGroup to two widths right of where the slide left
    /// it. The slide-menu page is pre-focused straight away.
    /// </summary>
    public void HideContentScreenToLeftAndDestroy()
	{
		App.UI.SlideMenu.IsBackgroundVisible = true;
		Vector3 v = _groupCont.transform.position;
		v.x -= GlobalVars.itemWidth * GlobalVars.SLIDER_MENU_ITEM_COUNT;
		MyTween.AddTranslationTween(_groupCont.transform, v, EasingType.CubicOut, GlobalVars.ScreenAnimationTime, SlideComplete);
		NeedToRemoveHiddenScreen = true;
		GameObject.Find(GlobalVars.menusNames[App.UI.SlideMenu.CurrentSlideIndex]).GetComponent<GenericScreen>().OnPreFocus();
	}

	public void FocusCurrentScreen()
	{
        // With a popup open and no pushed screens, the GUI stays locked and the slide-menu page is
        // not focused; only the in-between flag is cleared.
        if (_popupScreen != null && _actualListScreens.Count == 0)
        {
            App.UI.MainGuiManager.IsActive = false;
            IsBetweenScreens = false;
            return;
        }

        App.UI.MainGuiManager.IsActive = true;
        GenericScreen nextScreen = GetCurrentScreen();
        nextScreen.Focus();
	}

    private void UnfocusCurrentScreen()
    {
        GenericScreen screenToLostFocus = GetCurrentScreen();
        screenToLostFocus.OnLostFocus();
        if (onScreenUnfocused != null)
            onScreenUnfocused(screenToLostFocus);
    }

    /// <summary>
    /// Removes cleared screens other than the top. Each kept screen shifts left by one width for
    /// every removed screen before it, and ContentGroup shifts right by the total removed. For [A,
    /// B cleared, C], C moves from local 2w to w and the group moves right by w, so C stays in the
    /// same world position.
    /// </summary>
    public void ClearUnusedScreens()
	{
		List<GameObject> listDeleteItems = new List<GameObject>();
        var screenWidth = GlobalVars.itemWidth * GlobalVars.SLIDER_MENU_ITEM_COUNT;
		foreach (GameObject item in _actualListScreens)
		{
			GenericScreen screen = item.GetComponent<GenericScreen>();
            if (screen.getCleared() && item != _actualListScreens[_actualListScreens.Count - 1])
			{
				listDeleteItems.Add(item);
			}
			else
			{
                item.transform.localPosition = new Vector3(item.transform.localPosition.x - screenWidth * listDeleteItems.Count, 0f, 0f);
			}
		}
        _groupCont.transform.localPosition = new Vector3(_groupCont.transform.localPosition.x - screenWidth * -1 * listDeleteItems.Count, Camera.mainCamera.transform.position.y, _groupCont.transform.localPosition.z);
		foreach (GameObject item2 in listDeleteItems)
		{
			_actualListScreens.Remove(item2);
			UnityEngine.Object.Destroy(item2);
		}
	}

	public void SlideToScreen(bool forward)
	{
        IsBetweenScreens = true;
        if (!forward)
        {
            // A back move takes focus from the leaving screen now, before the tween starts. A
            // forward move only plays the swipe sound.
            GenericScreen lastScreen = GetCurrentScreen();
            lastScreen.OnLostFocus();
        }
        else
        {
            App.Controller.AudioController.PlaySound(SoundCode.PageSwipe);
        }
		_direction = -1;
		// The screen being entered is: on a back move with at most one pushed screen, the
		// slide-menu page, pre-focused only when no popup is open; on a back move with more
		// screens, the one below the top; on a forward move, the new top.
		if (!forward)
		{
			_direction = 1;
			if (_actualListScreens.Count <= 1)
			{
				App.UI.SlideMenu.IsBackgroundVisible = true;
                OnChangeScreenWithDelay(GameObject.Find(GlobalVars.menusNames[App.UI.SlideMenu.CurrentSlideIndex]), _popupScreen == null);
            }
			else
			{
				OnChangeScreenWithDelay(_actualListScreens[_actualListScreens.Count - 2]);
            }
		}
		else
		{
			OnChangeScreenWithDelay(_actualListScreens[_actualListScreens.Count - 1]);
		}
		// With exactly one pushed screen (the first push, or the last one leaving), SlideMenu also
		// moves one width, so the menu and the content slide together.
		if (_actualListScreens.Count == 1)
		{
			Vector3 v1 = _sliderMenu.transform.position;
			v1.x += GlobalVars.itemWidth * GlobalVars.SLIDER_MENU_ITEM_COUNT * _direction;
			MyTween.AddTranslationTween(_sliderMenu.transform, v1, EasingType.CubicOut, GlobalVars.ScreenAnimationTime);
		}
		Vector3 v = _groupCont.transform.position;
		v.x += GlobalVars.itemWidth * GlobalVars.SLIDER_MENU_ITEM_COUNT * _direction;
		// SlideComplete runs when the ContentGroup tween ends.
		MyTween.AddTranslationTween(_groupCont.transform, v, EasingType.CubicOut, GlobalVars.ScreenAnimationTime, SlideComplete);
	}

    private void SlideComplete()
    {
        GenericScreen screen = _actualListScreens[_actualListScreens.Count - 1].GetComponent<GenericScreen>();
        // After the first forward push, the slide-menu background is hidden.
        if (_actualListScreens.Count == 1 && _direction == -1 && !NeedToRemoveHiddenScreen)
        {
            App.UI.SlideMenu.IsBackgroundVisible = false;
        }

        // On a back move or a hidden-screen removal, the top screen is destroyed and popped before
        // the new current screen is focused.
        if (_direction == 1 || NeedToRemoveHiddenScreen)
        {
            if (NeedToRemoveHiddenScreen)
            {
                var itemWidth = GlobalVars.itemWidth;
                var scrollItemCount = GlobalVars.SLIDER_MENU_ITEM_COUNT;
                _groupCont.transform.localPosition = new Vector3(_groupCont.transform.position.x + itemWidth * scrollItemCount * 2,
                    Camera.mainCamera.transform.position.y, _groupCont.transform.localPosition.z);
            }
            _direction = 0;
            NeedToRemoveHiddenScreen = false;
            UnityEngine.Object.Destroy(screen.gameObject);
            _actualListScreens.RemoveAt(_actualListScreens.Count - 1);
        }

        FocusCurrentScreen();
        IsBetweenScreens = false;
        // After a forward move, screens marked as cleared are removed and the remaining ones are
        // compacted.
        if (_direction == -1)
        {
            ClearUnusedScreens();
        }
    }

    /// <summary>
    /// Forwards the static GenericScreen.Focused event, subscribed in the constructor, to this
    /// instance's ScreenFocused.
    /// </summary>
    private void OnScreenFocused(GenericScreen screen)
    {
        try
        {
            if (ScreenFocused != null)
                ScreenFocused(screen);
        }
        finally
        { }
    }

	/// <summary>
	/// Passes the screen that is being entered, and whether to pre-focus it, to Utilities.
	/// </summary>
	public void OnChangeScreenWithDelay(GameObject go, bool prefocus = true)
	{
		Utilities.Instance().OnChangeScreen(go, prefocus);
	}
}
