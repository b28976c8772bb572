/*
 * Manages a stack of screens plus one popup: CreateScreen and CreateScreenPopup build them from a
 * string id, while BackScreen and the Destroy methods remove them.
 */
using System;
using UnityEngine;

public interface IScreensManager
{
    /// <summary>
    /// The events differ in argument type: focus passes GenericScreenBase, unfocus passes
    /// GenericScreen.
    /// </summary>
    event Action<GenericScreenBase> ScreenFocused;
    event Action<GenericScreen> onScreenUnfocused;

    bool IsBetweenScreens{get;}
    GameObject PopupScreen{get;}
    bool IsSwipeAllowed{get;}

    GenericScreen CreateScreen(string screenId);
    GenericScreen GetCurrentScreen();
    /// <summary>
    /// Defaults count from the start, destroy one screen, and back out without cancelling.
    /// </summary>
    GenericScreen GetScreenByIndex(int index, bool fromEnd = false);
    void DestroyPreviousScreens(int count = 1);
    void BackScreen(bool isCanceled = false);
    GenericScreenBase CreateScreenPopup(string screenId);
    void DestroyScreenPopup();
    void HideContentScreenToLeftAndDestroy();
    bool IsScreensInStack();
}
