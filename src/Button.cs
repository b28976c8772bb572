/*
 * A touch and mouse button component that polls input every frame. Update tracks whether the first
 * touch is over the collider, swaps the normal and hover visuals and tints, and fires the click
 * when the touch ends while still over it. Whether it reacts at all depends on three flags, which
 * RefreshState combines to switch both this component and its collider. Every instance registers
 * in a static list in Awake and leaves it in OnDestroy, so static helpers can enable or disable
 * buttons by tag, by instance or by parent screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("UI/SuperButton")]
[RequireComponent(typeof (Collider))]
public class Button : MonoBehaviour
{
	#region Vars

	/// <summary>
	/// Selects which exPlane subtype spriteColor casts _sprite to. With None, tint changes are
	/// ignored.
	/// </summary>
	private enum ExType
	{
		None,
		Sprite,
		SpriteFont,
		SpriteBorder
	}

	[SerializeField]
	private ButtonTag _buttonTag;

	[SerializeField]
	private bool _useHoverAndDisabledColors = true;

	[SerializeField]
	private bool _checkIfOnTop;

	//Always draw top-most button. Warning: might be a bit slower. The RaycastHit obtained from camera has already a collider
	//that's attached to this button, so we just compare the colliders.

	[SerializeField]
	private Color _disabledColor = new Color(1, 1, 1, 1);

	/// <summary>
	/// Compared against the raycast hit when _checkIfOnTop is set, and used for the bounds test
	/// otherwise.
	/// </summary>
	private Collider _cachedCollider;

	protected Transform _cachedTransform;

	[SerializeField]
	private GameObject _hover;

	[SerializeField]
	private exSpriteFont _label;

	[SerializeField]
	private GameObject _normal;

	[SerializeField]
	private Color _normalColor = Color.white;

	[SerializeField]
	private exPlane _sprite;

	[SerializeField]
	private Color _spriteHoverColor = new Color(0.85f, 0.85f, 0.85f);

	private ExType _exType;

	/// <summary>
	/// Registry of every button that has run Awake and has not been destroyed, shared by the static
	/// helpers. Entries are kept in registration order, which decides which button GetButtonByTag
	/// returns.
	/// </summary>
	private readonly static List<Button> _allButtons = new List<Button>();

	private bool _isEnabled = true;

	private bool _isEnabledGlobally = true;

	private bool _isOnScreen = true;

	/// <summary>
	/// Touch count from the previous Update, clamped to 0 or 1. A change from 1 to 0 marks a
	/// release, and a change from 0 to 1 marks a new press.
	/// </summary>
	private int _prevTouchCount;

	/// <summary>
	/// Screen position where the current press began. IsTouchOver drops the hover once the touch
	/// drifts more than TouchMoveClickDelta away from it.
	/// </summary>
	private Vector3 _firstTouch;
	
	private bool _isHover;

	#endregion

	#region ctors
	#endregion

	#region Properties

	/// <summary>
	/// Written by SetChildrenOnScreen and SetChildrenOffScreen. Like isEnabledGlobally, it calls
	/// RefreshState only when the value actually changes.
	/// </summary>
	private bool IsOnScreen
	{
		get
		{
			return _isOnScreen;
		}

		set
		{
			if (_isOnScreen == value)
				return;

			_isOnScreen = value;
			RefreshState();
		}
	}

	private bool isEnabledGlobally
	{
		get
		{
			return _isEnabledGlobally;
		}

		set
		{
			if (_isEnabledGlobally == value)
				return;

			_isEnabledGlobally = value;
			RefreshState();
		}
	}

	/// <summary>
	/// Write-only tint routed through the _exType cached in Awake. An exSpriteFont gets the same
	/// colour at top and bottom.
	/// </summary>
	private Color spriteColor
	{
		set
		{
			if (_sprite == null)
				return;

			switch (_exType)
			{
				case ExType.Sprite:
					((exSprite)_sprite).color = value;
					break;

				case ExType.SpriteFont:
					((exSpriteFont)_sprite).topColor = value;
					((exSpriteFont)_sprite).botColor = value;
					break;

				case ExType.SpriteBorder:
					((exSpriteBorder)_sprite).color = value;
					break;
			}
		}
	}



	private ExType exType
	{
		get
		{
			if (_sprite is exSprite)
				return ExType.Sprite;

			if (_sprite is exSpriteFont)
				return ExType.SpriteFont;

			if (_sprite is exSpriteBorder)
				return ExType.SpriteBorder;

			return ExType.None;
		}
	}

	public event Action<Button> onClick;

	protected bool IsHover
    {
        get { return _isHover; }
    }

    /// <summary>
    /// Pixel radius a touch may wander from its press point and still count as over the button. It
    /// is 20 by default and subclasses can override it.
    /// </summary>
    protected virtual float TouchMoveClickDelta
    {
        get { return 20f; }
    }

	#region Public Properties

	[Obsolete("Don't use this!")]
	public new GameObject gameObject
	{
		get
		{
			throw new InvalidOperationException("Don't use this, i said. Use Button.Show() & Button.Hide() methods");
		}
	}

	public string label
	{
		get
		{

			// With no label assigned, reads return null and writes do nothing; both log an error.
			if (_label == null)
			{
				Debug.LogError("No label set");
				return null;
			}

			return _label.text;
		}
		set
		{

			if (_label == null)
			{
				Debug.LogError("No label set");
				return;
			}

			_label.text = value;
		}
	}

	public bool IsEnabled
	{
		get
		{
			return _isEnabled;
		}

		// Unlike the other flags, the setter refreshes state even when the value is unchanged. The
		// label keeps its own RGB and takes only the alpha of the normal or disabled colour; for
		// example, a disabled alpha of 0.5 fades the label text to half opacity.
		set
		{
			_isEnabled = value;

			if (_useHoverAndDisabledColors)
			{
			    var color = _isEnabled ? _normalColor : _disabledColor;
                spriteColor = color;

			    if (_label != null)
			    {
			        var lblColor = _label.topColor;
			        lblColor.a = color.a;
			        _label.topColor = _label.botColor = lblColor;
			    }
			}

			RefreshState();
		}
	}

	public Rect ButtonRect
	{
		get
		{
			// Built from the collider's world bounds. The rect's x and y are the bounds' minimum
			// corner, its width and height are the bounds' x and y sizes, and depth is dropped.
			Vector3 size =   collider.bounds.size;
			Vector3 pos = collider.bounds.center;
			Vector3 leftTop = pos - size / 2;
			return new Rect(leftTop.x, leftTop.y, size.x, size.y);
		}
	}

	public Vector3 Position
	{
		get
		{
			return _cachedTransform.position;
		}

		set
		{
			_cachedTransform.position = value;
		}
	}

	/// <summary>
	/// Represents type of action that occurs (loading level, buying, cancel etc)
	/// </summary>
	public ButtonTag ButtonTag
	{
		get
		{
			return _buttonTag;
		}

		set
		{
			_buttonTag = value;
		}
	}

	public Color NormalColor
	{
		get
		{
			return _normalColor;
		}
		set
		{
			_normalColor = value;
			spriteColor = _normalColor;
		}
	}

	public object Tag { get; set; }

	#endregion

	#endregion
	

	#region Public methods

	public void ShowAndEnable()
	{
		base.gameObject.SetActive(true);
		// Showing also resets IsEnabled to true, which reapplies the normal tint when colours are
		// in use.
		IsEnabled = true;
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public void Destroy()
	{
		Destroy(base.gameObject);
	}

	#endregion

	#region MonoBehavoiur Methods

	

	protected virtual void Awake()
	{
		// Falls back to an exPlane on the same object, and caches its subtype once for
		// spriteColor.
		if (_sprite == null)
			_sprite = GetComponent<exPlane>();

		if (_sprite != null)
		{
			_exType = exType;
		}

		_cachedTransform = transform;

		_allButtons.Add(this);

		collider.isTrigger = true;

		_cachedCollider = collider;
	}

    protected virtual void Start()
    {
        
    }

	/// <summary>
	/// Example of a tap. In frame A the touch goes down over the button and the count goes from 0
	/// to 1, so Hover runs. In frame B the finger lifts, IsTouchOver is false and the count goes
	/// from 1 to 0, so Release runs and then FireClick. Dragging off the button while still
	/// touching releases it without a click, because the count stays at 1.
	/// </summary>
	protected virtual void Update()
	{
		bool isTouchOver = IsTouchOver();
		int touchCount = GetTouchCount();

		// was hovered previously, but now no
	    if (_isHover && !isTouchOver)
	    {
	        _isHover = false;
	        Release();

	        // And also means button is pressed
	        if (_prevTouchCount != touchCount)
	        {
	            FireClick();
	        }

			return;
	    }

		// previously wasn't hovered but now button is hovered. TouchCountCheck is required to
		// ensure that only 1 Hover() performed (maybe unnecessary tho, just to be sure)
	    if (!_isHover && isTouchOver && _prevTouchCount != touchCount)
	    {
	        _isHover = true;
	        Hover();
	    }
 
	    _prevTouchCount = touchCount;
	}

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

	protected virtual void OnDestroy()
	{
		_allButtons.Remove(this);
	}

	#endregion

	#region Processing

	protected virtual void OnClick()
	{
		// raising this method in descendants 
	}

	private void FireClick()
	{
        // Clicks are dropped while the screens manager is between screens, and go through
        // unconditionally when App.UI is null. OnClick runs before the onClick subscribers, so
        // subclasses see the click first.
        if (App.UI != null)
        {
            if (App.UI.ScreensManager.IsBetweenScreens)
                return;
            OnClick();
            if (onClick != null)
                onClick(this); // may delete button because of show/hide
        }
	    else
	    {
            OnClick();
            if (onClick != null)
                onClick(this); // may delete button because of show/hide
	    }
	}

	private void Hover()
	{
        if (_normal != null && _hover != null)
        {
            _normal.SetActive(false);
            _hover.SetActive(true);
        }
		if (_useHoverAndDisabledColors)
		    spriteColor = _spriteHoverColor;
	}

	private void Release()
	{
        if (_normal != null && _hover != null)
        {
            _normal.SetActive(true);
            _hover.SetActive(false);
        }
		if (_useHoverAndDisabledColors)
		    spriteColor = _normalColor;
	}

	/// <summary>
	/// Update must call this before it changes _isHover, because while the button is not hovered
	/// this records the touch position as the press origin.
	/// </summary>
	protected bool IsTouchOver()
	{
		if (!HasTouch())
	        return false;

		Vector3 currentTouch = GetFirstTouch();
		// previously hovered - check whether finger moved too far from the position
		// where it pushed the button, if so - 
		// change the finger position - now it is the reference point
		if (_isHover)
		{
			if (Vector3.Distance(_firstTouch, currentTouch) > TouchMoveClickDelta)
				return false;
		}
		else
		{
			_firstTouch = currentTouch;
		}

            // With _checkIfOnTop set, only the nearest collider hit by the ray counts, so a button
            // covered by another collider reports false. Otherwise any intersection of the ray
            // with this collider's bounds counts.
            if (_checkIfOnTop)
            {
                Ray ray = MainCamera.Instance.camera.ScreenPointToRay(currentTouch);

                RaycastHit hit;
                if (!Physics.Raycast(ray, out hit))
                    return false;

                if (hit.collider == _cachedCollider)
                    return true;

                return false;
            }

            return _cachedCollider.bounds.IntersectRay(MainCamera.Instance.camera.ScreenPointToRay(currentTouch));//bounds includes distance
	}

	#endregion
	
	private void RefreshState()
	{
		// The button is live only when it is on screen, enabled and globally enabled. Disabling
		// the component stops Update, so hover and click handling pause, and the collider is
		// switched along with it.
		bool e = _isOnScreen && _isEnabled && _isEnabledGlobally;
		enabled = e;
		collider.enabled = e;
	}

	/// <summary>
	/// Capped at 1, so adding a second finger is not a count change. In the editor the left mouse
	/// button stands in for touches.
	/// </summary>
	protected int GetTouchCount()
	{
		if (Application.isEditor)
			return Input.GetMouseButton(0) ? 1 : 0;

		return Input.touchCount > 0 ? 1 : 0;
	}

	/// <summary>
	/// Checks both touches and the left mouse button on every platform, whereas GetFirstTouch reads
	/// the mouse only in the editor.
	/// </summary>
	protected static bool HasTouch()
	{
		return Input.touchCount > 0 || Input.GetMouseButton(0);
	}

	protected static Vector3 GetFirstTouch()
	{
		// Outside the editor at least one touch must exist, because this indexes the first touch.
		if (Application.isEditor)
			return Input.mousePosition;

		return Input.touches[0].position;
	}

	public override string ToString()
	{
		return string.Format("IsOnScreen: {0}, IsEnabled: {1}, IsEnabledGlobally: {2}", 
														_isOnScreen, _isEnabled, _isEnabledGlobally);
	}


	#region Static

	public static void SetChildrenOnScreen(GenericScreen screen)
	{
		SetChildrenOnScreen(screen.gameObject);
	}

    public static void SetChildrenOnScreen(GameObject go)
    {
        // Includes inactive children, so hidden buttons also get the flag and already have it when
        // they are shown.
        go.GetComponentsInChildren<Button>(true).ForEach(
            b =>
            {
                b.IsOnScreen = true;
            }
        );
    }

	public static void SetChildrenOffScreen(GenericScreen screen)
	{
		SetChildrenOffScreen(screen.gameObject);
	}

    public static void SetChildrenOffScreen(GameObject go)
    {
        go.GetComponentsInChildren<Button>(true).ForEach(
            b =>
            {
                b.IsOnScreen = false;
            }
        );
    }

	/// <summary>
	/// Disables all buttons other than ones in collection tags. MUST include button.AlwaysEnabledTag.
	/// </summary>
	public static void DisableAllButtonsExcept(IEnumerable<ButtonTag> tags)
	{
		// Example: tags {Rolodex} keeps buttons tagged Rolodex or AlwaysEnabled globally enabled
		// and disables every other registered button. A collection containing Untagged changes
		// nothing.
		if (tags.Contains(ButtonTag.Untagged))
		{
			Debug.LogError("tags collection cannot contain UNTAGGED element");
			return;
		}

		_allButtons.ForEach(button => button.isEnabledGlobally = tags.Contains(button._buttonTag) || button._buttonTag == ButtonTag.AlwaysEnabled);
	}

	public static void DisableAllButtonsExceptByTag(params ButtonTag[] tags)
	{
		DisableAllButtonsExcept(tags);
	}

	/// <summary>
	/// Disables all buttons other than specified in collection. MUST include button.AlwaysEnabledTag.
	/// </summary>
	public static void DisableAllButtonsExcept(params Button[] buttons)
	{
		// Buttons are matched by instance, and AlwaysEnabled buttons stay on even when they are
		// not listed.
		_allButtons.ForEach(button => button.isEnabledGlobally = buttons.Contains(button) || button._buttonTag == ButtonTag.AlwaysEnabled);
	}


    public static void ResetDisabledGloballyButtons()
    {
        // The value is read before the bulk reset and written back after it, so
        // MainGuiManager.IsActive ends where it started. App.UI must be set when this is called.
        bool mainGuiActiveState = App.UI.MainGuiManager.IsActive;

        _allButtons.ForEach(button => button.isEnabledGlobally = true);

        App.UI.MainGuiManager.IsActive = mainGuiActiveState;
    }

	public static IEnumerable<Button> GetButtonsByTag(ButtonTag tag)
	{
		return _allButtons.Where(button => button._buttonTag == tag);
	}

	public static Button GetButtonByTag(ButtonTag tag)
	{
		// Returns the first match in registration order, or null with a logged error when no
		// button has the tag.
		Button result = _allButtons.FirstOrDefault(button => button._buttonTag == tag);
		if (result == null)
		{
			Debug.LogError("Cannot find button with tag " + tag);
		}
		return result;
	}

	#endregion
}
