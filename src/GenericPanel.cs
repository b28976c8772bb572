using System;
using UnityEngine;
using Tween;

/// <summary>
/// A panel shown over a screen: it slides in from the right and slides out to the right, and is
/// destroyed once it is out.
/// </summary>
public abstract class GenericPanel : MonoBehaviour
{
    /// <summary>
    /// Title shown in the header while the panel is open.
    /// </summary>
    public abstract string Name { get; }

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// Called when the screen holding the panel is about to be focused again.
    /// </summary>
    public virtual void OnPreFocus()
    {
    }

    protected void PositionToScreenCenter()
    {
        transform.position = gameObject.AlignPosition(AlignHorizontal.MIDDLE, AlignVertical.MIDDLE);
    }

    /// <summary>
    /// Starts one screen width to the right of where the panel is and moves it back in place.
    /// </summary>
    public void SlideAppear(Action onComplete)
    {
        Vector3 to = transform.position;
        transform.position = to + Vector3.right * MainCamera.Instance.ScreenRect.width;
        OnSlideAppearStart(StudioScreen.AnimationTime);
        MyTween.AddTranslationTween(transform, to, EasingType.CubicOut, StudioScreen.AnimationTime, onComplete);
    }

    /// <summary>
    /// Moves the panel one screen width to the right, then destroys it and calls onComplete.
    /// </summary>
    public void SlideHide(Action onComplete)
    {
        Vector3 to = transform.position + Vector3.right * MainCamera.Instance.ScreenRect.width;
        OnSlideHideStart(StudioScreen.AnimationTime);
        MyTween.AddTranslationTween(transform, to, EasingType.CubicInOut, StudioScreen.AnimationTime, () =>
        {
            Destroy(gameObject);
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    protected virtual void OnSlideAppearStart(float animationTime)
    {
    }

    protected virtual void OnSlideHideStart(float animationTime)
    {
    }
}
