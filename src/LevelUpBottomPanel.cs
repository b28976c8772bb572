/*
 * A singleton bottom panel that slides up from a hidden offset to its visible offset when shown,
 * and snaps back when hidden. While it is shown, only buttons tagged for this panel or for the
 * reward box stay enabled.
 */
using UnityEngine;

public class LevelUpBottomPanel : MonoBehaviour
{
    public static LevelUpBottomPanel Instance { get; private set; }

    [SerializeField] private Aligner _aligner;

    [SerializeField] private Vector2 _hiddenOffset = new Vector2(0, -150);

    [SerializeField] private Vector2 _visibleOffset = Vector2.zero;

    public bool IsVisible { get; private set; }

    private Vector2 _moveFrom;
    private Vector2 _moveTo;

    private void Awake()
    {
        IsVisible = false;
        // The last panel to run Awake becomes the shared instance.
        Instance = this;
    }

    public void Show()
    {
        IsVisible = true;

        gameObject.SetActive(true);

        Button.DisableAllButtonsExceptByTag(new ButtonTag[] {ButtonTag.LevelUpBottomPanel_Button, ButtonTag.RewardBox_Reward});
            
        // The panel is reset to the hidden offset first, so the slide always starts from the same
        // place.
        _aligner.Offset = _hiddenOffset;

        _moveFrom = _aligner.Offset;
        _moveTo = _visibleOffset;

        // The tween is registered with this panel as its token, which is what lets Hide cancel it.
        Tween.MyTween.AddFloatTween(MoveCallback, EasingType.CubicOut, 1, 0, 1, this);
    }

    public void Hide()
    {
        IsVisible = false;

        gameObject.SetActive(false);

        // Cancelling stops a slide still in progress from moving the panel after it is hidden.
        Tween.MyTween.CancelTweensByToken(this);

        Button.ResetDisabledGloballyButtons();
        _aligner.Offset = _hiddenOffset;
    }

    private void MoveCallback(float value)
    {
        // A tween value of 0 gives the hidden offset and 1 gives the visible one.
        _aligner.Offset = Vector2.Lerp(_moveFrom, _moveTo, value);
    }
}
