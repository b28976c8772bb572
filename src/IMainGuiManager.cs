/*
 * Contract for the main GUI overlay: it raises ClientProfileButtonClicked, redraws through
 * UpdateGUI and UpdateGUIVisibility, shows screens by index and controls the scratch timer. It
 * also exposes screen positions for the cash, gc and sp displays.
 */
using System;
using UnityEngine;

public interface IMainGuiManager
{
    event Action ClientProfileButtonClicked;

    void UpdateGUI();
    void ShowScreenByIndex(int index);
    void OnChangeScreen(GenericScreen objectSlideTo);

    bool IsActive { get; set; }
    void UpdateGUIVisibility(bool showBack, bool showHint, bool showGoods, bool showExp, string title);
    void SetRemainingScratchTime(double secondsLeft);
    void PlayTimerAnimation(bool play);
    bool IsClientProfileButtonVisible { get; set; }
    void ShowTimer();
    void HideTimer();

    Vector2 CashPosition { get; }
    Vector2 GcPosition { get; }
    Vector2 SpPosition { get; }
}
