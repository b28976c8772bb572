/*
 * Drags a horizontal strip of items with the pointer and snaps it to a slide on release. Each
 * Update reads the pointer and starts a drag when a ray hits the box collider. The strip then
 * follows the pointer's world offset, and on release it tweens to the next, previous or current
 * slide. All positions are measured from the rest position stored in Awake, and the owner, if set,
 * hears of each move and slide change.
 */
using TouchScript;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SliderList : MonoBehaviour {
	/// <summary>
	/// Divides half an item width to get the release threshold: width 400 and factor 2.5 mean the
	/// strip must end 80 units past its rest position before the slide changes.
	/// </summary>
	[SerializeField] private float _koefCheckToSlideSencivity = GlobalVars.sencivityKoef;
	[SerializeField] private int _slideCount;
	[SerializeField] private float _itemHeight;
	[SerializeField] private float _itemWidth;
	[SerializeField] private float _gapWidth;
	[SerializeField] private bool _isSwipeAlwaysEnabled = false;
	
	private int _currentSlide;
	private bool _dragging;
	private float _hitDistance;
	private Vector3 _firstTouchPosition;
	private Vector3 _currentTouchPosition;
	private Vector3 _touchPosition;
	
	private BoxCollider _cachedCollider;
	private ISliderOwner _sliderOwner;
	
	private Vector3 firstListPosition;
	private float newXPosition;
	
	public int CurrentSlideIndex {
		get { return _currentSlide; }
		set { _currentSlide = value; }
	}

	public void SetOwner(ISliderOwner sliderOwner) {
		_sliderOwner = sliderOwner;
	}

	private void Awake() {
		firstListPosition = gameObject.transform.localPosition;
		_cachedCollider = (BoxCollider) collider;
	}
	
	private void Start() {
		CallibrateColliderSize();
	}

	private void Update() {
		if (App.UI != null) {
			// While App.UI exists, dragging pauses whenever the screen manager disallows swiping,
			// unless this list is set to ignore that switch.
			if (!_isSwipeAlwaysEnabled && !App.UI.ScreensManager.IsSwipeAllowed) {
				return;
			}
		}

		if (Input.GetMouseButton(0)) {
			if (GlobalVars.isDevice && Input.GetMouseButton(0)) {
				_touchPosition = Input.touches[0].position;
			} else {
				_touchPosition = Input.mousePosition;
			}

			CheckTouchCollider();
			if (_dragging) {
				DragObjectByTouch();
			}
		} else {
			SetNearestStablePosition();
		}

		// Sent on every frame that gets this far, pressed or not, with the world position rather
		// than the local one.
		CallBackFunctions(SliderCallBackActions.UpdateSlide);
	}

	public void Init(int slideCount, float itemHeight, float itemWidth, ISliderOwner sliderOwner, float gapWidth=0) {
		_slideCount = slideCount;
		_itemHeight = itemHeight;
		_itemWidth = itemWidth;
		_gapWidth = gapWidth;
		_sliderOwner = sliderOwner;
		CallibrateColliderSize();
	}
	
	private void CallibrateColliderSize() {
		// Example: three slides of width 400 with gap 270 give a collider 2010 wide, centered at x
		// 1005 and half its height down, so it covers the strip right of and below the pivot.
		var width = (_itemWidth + _gapWidth)*_slideCount;
		var height = _itemHeight;
		
		_cachedCollider.size = new Vector3(width, height, 5);
		_cachedCollider.center = new Vector3(width/2, -height/2, 0);
	}

	private void CheckTouchCollider() {
		var ray = Camera.main.ScreenPointToRay(_touchPosition);
		RaycastHit hitInfo;
		// A drag begins only on a hit while not already dragging, so later frames of the same
		// press keep the first touch point. Running tweens are cancelled so an animation does not
		// fight the finger.
		if (_cachedCollider.Raycast(ray, out hitInfo, Mathf.Infinity) && !_dragging) {
			Tween.MyTween.CancelTweensByToken(transform);
			_hitDistance = hitInfo.distance;
			_firstTouchPosition = GetTouchPosition();
			_dragging = true;
		}
	}
	
	private void DragObjectByTouch() {
		_currentTouchPosition = GetTouchPosition();
		float newPosition = 0;
		newPosition = LastStationaryHorizontalPosition() + (_currentTouchPosition.x - _firstTouchPosition.x);
		// The strip moves only while strictly inside its range. With origin 0, three slides and a
		// step of 670, that range is between -1340 and 0; a position outside it leaves the strip
		// where it was.
		if (newPosition < firstListPosition.x && newPosition > -((_slideCount-1) * (_itemWidth+_gapWidth) - firstListPosition.x)) {
			transform.localPosition = new Vector3(newPosition, firstListPosition.y, firstListPosition.z);
		}
   	}
	
	private float LastStationaryHorizontalPosition() {
		return -_currentSlide * (_itemWidth+_gapWidth) + firstListPosition.x;
	}

	private void SetNearestStablePosition() {
		if (_dragging) {
			// Example: at slide 0 with origin 0, width 400 and factor 2.5, ending left of -80
			// moves to the next slide and ending right of 80 moves to the previous one. Anything
			// between tweens back to 0.
			if (gameObject.transform.localPosition.x < LastStationaryHorizontalPosition() - _itemWidth/2/_koefCheckToSlideSencivity && _currentSlide < _slideCount) {
				SlideToNext();
			} else if (gameObject.transform.localPosition.x > LastStationaryHorizontalPosition() + _itemWidth/2/_koefCheckToSlideSencivity && _currentSlide > 0) {
				SlideToPrev();
			} else {
				MoovingAnim(LastStationaryHorizontalPosition());
			}
		}
		_dragging = false;
	}

	private Vector3 GetTouchPosition() {
		return Camera.main.ScreenToWorldPoint(new Vector3(_touchPosition.x, _touchPosition.y, _hitDistance));
	}
	
	private void SlidingComplete() {
		CallBackFunctions(SliderCallBackActions.CompleteSlide);
	}

	private void CallBackFunctions(SliderCallBackActions action) {
		if (_sliderOwner == null) {
			return;
		}
		
		switch (action) {
			case SliderCallBackActions.PrevSlide:
				_sliderOwner.PrevSlide(_currentSlide);
				break;
			case SliderCallBackActions.NextSlide:
				_sliderOwner.NextSlide(_currentSlide);
				break;
			case SliderCallBackActions.CompleteSlide:
				_sliderOwner.CompleteSlide(_currentSlide);
				break;
			case SliderCallBackActions.UpdateSlide:
				_sliderOwner.UpdateSlide(gameObject.transform.position.x, gameObject.transform.position.y);
				break;
		}
	}

	private void MoovingAnim(float newPositionX) {
		var newPos = transform.localPosition;
		newPos.x = newPositionX;
		
		Tween.MyTween.AddTranslationTween(transform, newPos, EasingType.CubicOut, GlobalVars.ScreenAnimationTime, SlidingComplete,true);
	}
	
	public void SlideToNext() {
		// The target is computed from the old index before the increment, one step of item width
		// plus gap further left.
		MoovingAnim(LastStationaryHorizontalPosition()-(_itemWidth+_gapWidth));
		_currentSlide++;
		CallBackFunctions(SliderCallBackActions.PrevSlide);
	}

	public void SlideToPrev() {
		MoovingAnim(LastStationaryHorizontalPosition()+(_itemWidth+_gapWidth));
		_currentSlide--;
		CallBackFunctions(SliderCallBackActions.NextSlide);
	}
	
	
	#region Work With GameObjects
	
	public void Init(System.Collections.Generic.ICollection<Transform> items, ISliderOwner sliderOwner = null) {
		_slideCount = items.Count;
		_sliderOwner = sliderOwner;
		
		CallibrateColliderSize();
		
		int i = 0;
		var position = new Vector3(0, -_itemHeight/2f, 0);
		// Items are laid out by item width alone, without _gapWidth. With width 400, item 0
		// centers at 200 and item 1 at 600, each half the serialized item height down.
		foreach (var item in items) {
			item.parent = transform;
			position.x = GetItemX(i++);
			item.localPosition  = position;
		}
	}
	
	public void SelectItem(int slideNumber) {
		Contract.Assert(slideNumber >= 0 && slideNumber < _slideCount);
		
		_currentSlide = slideNumber;
		var v = transform.localPosition;
		// Shifts the list from its rest origin so the chosen item's left edge sits there: item 2 at
		// width 400 puts it 800 left of the origin.
		v.x = firstListPosition.x - (GetItemX(slideNumber) - _itemWidth/2f);
		transform.localPosition = v;
	}
	
	private float GetItemX(int itemNumber) {
		return itemNumber * _itemWidth + _itemWidth/2f;
	}
	
	private enum SliderCallBackActions {
		NextSlide,
		PrevSlide,
		CompleteSlide,
		UpdateSlide
	}
	
	#endregion
	
}
