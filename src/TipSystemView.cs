/*
 * Shows a tip panel that blocks every button except its skip button while open, slides its board
 * and portrait into place, and raises the static TipClosedEvent when skipped. Start wires the skip
 * click, blocks the buttons and starts both tweens. ShowMessage can set the text at any time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TipSystemView : MonoBehaviour {
    private const float _animationTime = 0.4f;
    
    [SerializeField] private Button _skipButton;
    [SerializeField] private exSpriteFont _message;
    [SerializeField] private GameObject _board;
    [SerializeField] private GameObject _portrait;
    
    [SerializeField] private int _textWidth = 500;

    public static event Action TipClosedEvent;

    void Start() 
    {
        _skipButton.onClick += OnTipClised;
        BlockButtonsAndSlideMenu();
        
        BeginAnimation();
    }

    void OnDestroy() 
    {
        _skipButton.onClick -= OnTipClised;
    }

    void Update()
    {
    }

    #region Public methods

    public void ShowMessage(string message)
    {
        // Text is wrapped to _textWidth, 500 by default, using the label's own font.
        _message.text = Utilities.WrappedText(message, _textWidth, _message);
    }

    private void OnTipClised(Button button)
    {
        // Without a subscriber to TipClosedEvent the skip click does nothing, and the buttons stay
        // blocked.
        if (TipClosedEvent != null)
        {
            UnblockButtonsAndSlideMenu();

            TipClosedEvent();
        }
    }

    #endregion

    private void BlockButtonsAndSlideMenu()
    {
        var exclude = new List<Button>() { _skipButton };
        // The global reset in UnblockButtonsAndSlideMenu undoes this block.
        Button.DisableAllButtonsExcept(exclude.ToArray());
    }

    private void UnblockButtonsAndSlideMenu()
    {
        Button.ResetDisabledGloballyButtons();
    }

    /// <summary>
    /// Add tween to show items
    /// </summary>
    private void BeginAnimation() {
        BeginBoardAnimation();
        BeginPortraitAnimation();
    }

    private void BeginBoardAnimation() 
    {
        float animationDistance = 300;
        Vector3 dest = _board.transform.localPosition;
        // The tween starts 300 units below the board's laid-out position and ends at it, so the
        // layout position is the final one.
        Vector3 start = new Vector3(dest.x, dest.y - animationDistance, dest.z);

        Tween.MyTween.AddTranslationTween(_board.transform, start, dest, EasingType.CubicOut, _animationTime
            , BoardAnimationEndedCallback, true);
    }

    /// <summary>
    /// Both overloads of each end callback are empty, so the end of a tween triggers nothing.
    /// </summary>
    public void BoardAnimationEndedCallback(Action finishCallback) {
    }

    private void BeginPortraitAnimation()
    {
        float animationDistance = 300;
        Vector3 dest = _portrait.transform.localPosition;
        // Works like the board tween, but starts 300 units to the left.
        Vector3 start = new Vector3(dest.x - animationDistance, dest.y, dest.z);

        Tween.MyTween.AddTranslationTween(_portrait.transform, start, dest, EasingType.CubicOut, _animationTime
            , PortraitAnimationEndedCallback, true);
    }

    public void PortraitAnimationEndedCallback()
    {
    }

    public void PortraitAnimationEndedCallback(Action finishCallback) {
    }

    public void BoardAnimationEndedCallback() {
    }
}
