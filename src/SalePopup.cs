using System;
using UnityEngine;

/// <summary>
/// The boutique's sale menu for a highlighted rack: cancel, clear the rack or rush the sale.
/// </summary>
public class SalePopup : MonoBehaviour, ISalePopup
{
    [SerializeField]
    private Button _cancelButton;
    [SerializeField]
    private Button _clearRackButton;
    [SerializeField]
    private Button _rushSaleButton;

    public event Action onCancel;
    public event Action onClearRack;
    public event Action onRushSale;

    private void Awake()
    {
        _cancelButton.onClick += b => Raise(onCancel);
        _clearRackButton.onClick += b => Raise(onClearRack);
        _rushSaleButton.onClick += b => Raise(onRushSale);
    }

    private static void Raise(Action action)
    {
        if (action != null)
        {
            action();
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
