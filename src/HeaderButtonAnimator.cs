using UnityEngine;
using Tween;

/// <summary>
/// Slides a header item (a button or the title) out of the header when hidden and back in when
/// shown.
/// </summary>
public class HeaderButtonAnimator : MonoBehaviour
{
    [SerializeField]
    private Vector3 _hiddenOffset = new Vector3(0, 150, 0);
    [SerializeField]
    private float _animationTime = 0.3f;
    /// <summary>
    /// Whether the item starts shown.
    /// </summary>
    [SerializeField]
    private bool _isVisible = true;

    private Vector3 _shownPosition;

    public Button ChildButton { get; private set; }

    public bool IsVisible
    {
        get { return _isVisible; }
    }

    private void Awake()
    {
        ChildButton = GetComponentInChildren<Button>();
        _shownPosition = transform.localPosition;
        if (!_isVisible)
        {
            transform.localPosition = _shownPosition + _hiddenOffset;
        }
    }

    public void Show()
    {
        Slide(true);
    }

    public void Hide()
    {
        Slide(false);
    }

    private void Slide(bool visible)
    {
        if (_isVisible == visible)
        {
            return;
        }
        _isVisible = visible;

        // A slide still running the other way is dropped; the new one starts where it stopped.
        MyTween.CancelTweensByToken(transform);
        MyTween.AddTranslationTween(transform, visible ? _shownPosition : _shownPosition + _hiddenOffset, EasingType.CubicOut, _animationTime, null, true);
    }
}
