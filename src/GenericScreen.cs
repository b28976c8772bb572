using System;
using UnityEngine;

/// <summary>
/// A page of the slide menu or a screen pushed by the screens manager. It tells the main GUI its
/// title, hint and header parts, and goes through prefocus, focus and lost focus as it is shown
/// and left.
/// </summary>
public class GenericScreen : GenericScreenBase
{
    /// <summary>
    /// Raised by every screen that gains focus.
    /// </summary>
    public static event Action<GenericScreen> Focused;

    /// <summary>
    /// Raised when a back step closes the screen, after OnBack allowed it.
    /// </summary>
    public event Action onClosedByBack;

    [SerializeField]
    protected string _screenName;
    [SerializeField]
    private int _hint;
    [SerializeField]
    private bool _showGoods;
    [SerializeField]
    private bool _showExp;

    /// <summary>
    /// Set by OnPreFocus and cleared by OnLostFocus, so Focus prefocuses only once.
    /// </summary>
    protected bool _wasPrefocused;

    private bool _isCleared;

    public virtual bool IsMainScreen
    {
        get { return false; }
    }

    public virtual bool CanGoBack
    {
        get { return true; }
    }

    public virtual bool AllowSwipe
    {
        get { return false; }
    }

    #region Unity

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// Nothing to set up: the header follows a screen when the screens manager hands it to the
    /// main GUI after its slide.
    /// </summary>
    public virtual void Start()
    {
    }

    /// <summary>
    /// Frees the assets that only this screen used.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Resources.UnloadUnusedAssets();
    }

    #endregion

    #region Focus

    /// <summary>
    /// Prefocuses the screen if that has not happened yet, puts its buttons on screen, then
    /// focuses it and raises Focused.
    /// </summary>
    public void Focus()
    {
        if (!_wasPrefocused)
        {
            OnPreFocus();
        }
        Button.SetChildrenOnScreen(this);
        OnFocus();
        if (Focused != null)
        {
            Focused(this);
        }
    }

    /// <summary>
    /// Runs as the screen starts sliding in. Only main screens show the scratch timer.
    /// </summary>
    public virtual void OnPreFocus()
    {
        _wasPrefocused = true;
        App.UI.MainGuiManager.HideTimer();
    }

    protected virtual void OnFocus()
    {
    }

    public virtual void OnLostFocus()
    {
        _wasPrefocused = false;
        Button.SetChildrenOffScreen(this);
    }

    #endregion

    #region Back

    /// <summary>
    /// Returns whether the screen may close; when it may, onClosedByBack is raised.
    /// </summary>
    public bool Back()
    {
        if (!OnBack())
        {
            return false;
        }
        if (onClosedByBack != null)
        {
            onClosedByBack();
        }
        return true;
    }

    /// <summary>
    /// False keeps the screen open.
    /// </summary>
    protected virtual bool OnBack()
    {
        return true;
    }

    #endregion

    #region Swipes

    /// <summary>
    /// Vertical swipes over the screen; screens that react to them override these.
    /// </summary>
    public virtual void SwipeDown()
    {
    }

    public virtual void SwipeUp()
    {
    }

    #endregion

    #region Settings

    public string getScreenName()
    {
        return _screenName;
    }

    public void setScreenName(string screenName)
    {
        _screenName = screenName;
    }

    /// <summary>
    /// A HintManager.HintType; zero means the screen has no hint.
    /// </summary>
    public HintManager.HintType getHint()
    {
        return (HintManager.HintType)_hint;
    }

    public void setHint(int hint)
    {
        _hint = hint;
    }

    public bool getShowGoods()
    {
        return _showGoods;
    }

    public void SetShowGoods(bool show)
    {
        _showGoods = show;
    }

    public bool getShowExp()
    {
        return _showExp;
    }

    public void SetShowExp(bool show)
    {
        _showExp = show;
    }

    /// <summary>
    /// A cleared screen is removed from the stack by ScreensManager.ClearUnusedScreens unless it is
    /// the top one.
    /// </summary>
    public bool getCleared()
    {
        return _isCleared;
    }

    public void setCleared(bool isCleared)
    {
        _isCleared = isCleared;
    }

    #endregion
}
