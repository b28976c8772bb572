// Stand-in for the W3i (NativeX) Android plugin: no network, so nothing is shown, no balance is
// ever transferred and none of the handler's events is raised.
#pragma warning disable 0067 // the events are never raised here
using System;
using System.Collections.Generic;

public class Balance_Android
{
    public string currencyId;
    public double amount;
}

public static class W3iHandler_Android
{
    public static event Action<bool> e_showDialog;
    public static event Action<bool> e_didFeaturedOfferLoad;
    public static event Action<bool> e_balanceExists;
    public static event Action<List<Balance_Android>> e_didTransferBalance;
    public static event Action<bool> e_didPerformAction;
}

public static class W3iCore_Android
{
    public static void initialization(int publisherId, string appName, string bundleId, string userId, bool logging)
    {
    }

    public static void redeemCurrency()
    {
    }

    public static void appWasRun(int publisherId)
    {
    }

    public static void actionTaken(int actionId)
    {
    }

    public static void showOfferWall()
    {
    }

    public static void showInterstitial()
    {
    }

    public static void showFeaturedOffer()
    {
    }
}
