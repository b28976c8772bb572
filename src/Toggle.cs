/*
 * A switch button whose thumb can be tapped or dragged. A click flips IsOn, and a drag moves the
 * thumb and shifts the track texture with it. Releasing the mouse sets the state from the side the
 * thumb ends on.
 */
using UnityEngine;

[AddComponentMenu("UI/Toggle")]
[RequireComponent(typeof(BoxCollider))]
public class Toggle : Button {
    [SerializeField]
    private Transform _thumb;

    [SerializeField]
    private Material _stateMaterial;

    private float _lastDragX;

    private bool _isDrag;

    private bool _isOn = true;

    protected override float TouchMoveClickDelta
    {
        get { return 10; }
    }

    public event System.Action<bool> StateChanged;
    

    protected override void Awake()
    {
        base.Awake();
    }

    public bool IsOn 
    {
    	get { return _isOn; }
    	set
    	{
    		// Handlers get the new value before it is stored, so reading IsOn inside them still
    		// gives the old one. Setting the same value raises nothing but still snaps the thumb
    		// to its end.
    		if (StateChanged != null && _isOn != value)
    			StateChanged(value);

			_isOn = value;

			var localPos = _thumb.localPosition;

			if (value) {
				localPos.x = 55;
				_stateMaterial.SetTextureOffset("_MainTex", Vector2.zero);
			} else {
				localPos.x = -55;
				_stateMaterial.SetTextureOffset("_MainTex", new Vector2(0.5f, 0));
			}

			_thumb.localPosition = localPos;
    	}
    }

    protected override void Update() {
        base.Update();

        if (IsTouchOver() && IsHover && !_isDrag)
        {
            _isDrag = true;

            _lastDragX = GetFirstTouch().x;
        }

        if (_isDrag)
        {
            UpdateThumb();

            if (Input.GetMouseButtonUp(0))
            {
                FinishDrag();
            }
        }
    }
    
    protected override void OnClick() {
        _isDrag = false;
        
        IsOn = !IsOn;
    }

	private void UpdateThumb() {
		Vector3 localPosition = _thumb.localPosition;

		localPosition.x += GetFirstTouch().x - _lastDragX;
		localPosition.x = Mathf.Clamp(localPosition.x, -55, 55);

		_thumb.localPosition = localPosition;

		// Maps thumb x to texture offset: -55 gives 0.5, 0 gives 0.25 and 55 gives 0.
		_stateMaterial.SetTextureOffset("_MainTex", new Vector2(Mathf.Lerp(0.5f, 0, (localPosition.x + 55)/110), 0));

		_lastDragX = GetFirstTouch().x;
	}

	private void FinishDrag() {
		_isDrag = false;

		// A thumb exactly at 0 counts as off.
		IsOn = _thumb.localPosition.x > 0;
	}
}
