using UnityEngine;

/// <summary>
/// A list moved along one axis by dragging a finger over the view's collider. It glides on after
/// the finger lifts, slowing down, and is held so its grid never leaves the view. A touch that
/// stops a gliding list is flagged, so list items can ignore that tap.
/// </summary>
[RequireComponent(typeof(Collider))]
public class DragScrollView : MonoBehaviour
{
    /// <summary>
    /// Gliding slower than this, in the list's own units a second, does not count as moving.
    /// </summary>
    private const float StopSpeed = 50f;

    [SerializeField]
    private Grid _grid;
    [SerializeField]
    private bool _vertical;
    /// <summary>
    /// Length of the visible part of the list along its axis, in the view's units.
    /// </summary>
    [SerializeField]
    private float _viewLength = 800f;
    [SerializeField]
    private float _deceleration = 2000f;

    private bool _isDragging;
    private float _velocity;

    /// <summary>
    /// True from a touch that stopped the gliding list until the next touch starts.
    /// </summary>
    public bool WasStoppedByTouch { get; private set; }

    private void OnDisable()
    {
        _isDragging = false;
        _velocity = 0;
    }

    private void Update()
    {
        TouchInfo.Update();
        if (TouchInfo.TouchCount != 1)
        {
            _isDragging = false;
        }
        else if (TouchInfo.PreviousTouchCount == 0)
        {
            _isDragging = IsTouchOver(TouchInfo.Touch1Position);
            WasStoppedByTouch = _isDragging && Mathf.Abs(_velocity) > StopSpeed;
            if (_isDragging)
            {
                _velocity = 0;
            }
        }
        else if (_isDragging)
        {
            // Screen pixels to the list's own units.
            Vector2 delta = TouchInfo.Touch1DeltaPosition * (MainCamera.Instance.ScreenRect.width / Screen.width);
            float move = (_vertical ? delta.y : delta.x) / transform.lossyScale.x;
            Move(move);
            _velocity = Time.deltaTime > 0 ? move / Time.deltaTime : 0;
            return;
        }

        // Only a moving list is held in bounds, so positions set by its screen stay as set.
        if (_velocity != 0)
        {
            Move(_velocity * Time.deltaTime);
            _velocity = Mathf.MoveTowards(_velocity, 0, _deceleration * Time.deltaTime);
        }
    }

    private bool IsTouchOver(Vector2 touch)
    {
        return collider.bounds.IntersectRay(MainCamera.Instance.camera.ScreenPointToRay(touch));
    }

    /// <summary>
    /// The view is centred on this object. The grid grows right and down from its origin, and is
    /// held so it covers the view when longer than it, or stays inside the view when shorter.
    /// </summary>
    private void Move(float distance)
    {
        Vector2 contentSize = _grid.ContentSize;
        float half = _viewLength / 2;
        Vector3 position = _grid.transform.localPosition;
        if (_vertical)
        {
            float end = contentSize.y - half;
            position.y = Mathf.Clamp(position.y + distance, Mathf.Min(half, end), Mathf.Max(half, end));
        }
        else
        {
            float end = half - contentSize.x;
            position.x = Mathf.Clamp(position.x + distance, Mathf.Min(-half, end), Mathf.Max(-half, end));
        }
        // A list held at its end stops gliding.
        if (position == _grid.transform.localPosition)
        {
            _velocity = 0;
        }
        _grid.transform.localPosition = position;
    }
}
