// Stand-in for the Chartboost Android plugin: no network, so no interstitial is shown and none of
// the manager's events is ever raised.
#pragma warning disable 0067 // the events are never raised here
using System;

public static class ChartBoostAndroid
{
    public static void init(string appId, string appSignature)
    {
    }

    public static void showInterstitial(string location)
    {
    }
}

public static class ChartBoostAndroidManager
{
    public static event Action<string> didFinishInterstitialEvent;
    public static event Action<string> didFinishMoreAppsEvent;
    public static event Action didFailToLoadMoreAppsEvent;
    public static event Action didFailToLoadInterstitialEvent;
    public static event Action didClickInterstitialEvent;
}
