/*
 * Shows a client's tip in a TipSystemView, or sells one for gift cards first. ShowTip decides from
 * the TipSystemModel and the request's TipText; a client who can still get a tip but has no text
 * yet gets a purchase popup instead of a view. After a successful purchase the tip text is stored
 * on the request and ShowTip runs again to display it. A close reported through the static
 * TipClosedEvent destroys the last view created.
 */
using System;
using UnityEngine;

public class TipSystemController
{

    public static event Action OnTipPurchased;

    private ClientRequest _request;
    private TipSystemView _tipView;

    public TipSystemController()
    {
        TipSystemView.TipClosedEvent += OnTipClosed;
    }

    /// <summary>
    /// Cases: tip available with no text goes to BuyTip; tip available with text shows it; no tip
    /// available and no text shows the no-more-tips text; otherwise the stored text is shown.
    /// </summary>
    public void ShowTip(ClientRequest request)
    {
        _request = request;
        TipSystemModel tipModel = AppModel.Instance.TipSystemModel;
        Client client = _request.RequestingClient;
        string tipMessage = _request.TipText;

        if (tipModel.CanGetTipForClient(client))
        {
            if (tipMessage == null || tipMessage.Equals(string.Empty))
            {
                BuyTip();
                return;
            }
        }
        else if (tipMessage == null || tipMessage.Equals(string.Empty))
        {
            tipMessage = tipModel.GetNoMoreTipsText();
        }

        _tipView = ((GameObject)UnityEngine.Object.Instantiate(ResourceHolder.Instance.AnnasTipPrefab)).GetComponent<TipSystemView>();

        if (null != _tipView)
        {
            _tipView.ShowMessage(tipMessage);
        }
    }

    private void BuyTip()
    {
        PlayerProgress progress = AppModel.Instance.PlayerProgress;

        GameBalance gameBalance = AppModel.Instance.GameBalance;
        int tipCost = gameBalance.TipCost;
        if (progress.CanAffordCreditCardPurchase(tipCost))
        {
            string message = "Anna can get you a tip about\nyour client for " + tipCost + " gift cards.";
            Popup.Show("Get a tip from Anna?", message, "Maybe later", "Okay", null, OnPurchaseTip);
        }
        else
        {
            string message = "You do not have enough Gift Cards to get a tip.\nIt costs " + tipCost + " Gift Cards.";
            MarketController marketController = App.Controller.MarketController;
            marketController.ShowGetMorePopup(MarketController.GetMoreType.GiftCards, message);
        }
    }

    /// <summary>
    /// A failed gift-card purchase does nothing; on success OnTipPurchased fires before the
    /// re-entry into ShowTip.
    /// </summary>
    private void OnPurchaseTip()
    {
        MarketController marketController = App.Controller.MarketController;
        GameBalance gameBalance = AppModel.Instance.GameBalance;
        int tipCost = gameBalance.TipCost;

        if (marketController.PurchaseWithGiftCards(tipCost, string.Empty))
        {
            TipSystemModel tipModel = AppModel.Instance.TipSystemModel;
            _request.TipText = tipModel.GetTipForClient(_request.RequestingClient);
            if (OnTipPurchased != null)
            {
                OnTipPurchased();
            }
            ShowTip(_request);
        }
    }

    private void OnTipClosed()
    {
        if (null != _tipView)
        {
            UnityEngine.Object.Destroy(_tipView.gameObject);
        }
    }
}
