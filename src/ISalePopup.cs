/*
 * Popup contract: Show and Hide, plus three events for cancel, clear-rack and rush-sale choices.
 */
using System;
using UnityEngine;

public interface ISalePopup
{
    event Action onCancel;
    event Action onClearRack;
    event Action onRushSale;

    void Show();
    void Hide();
}
