// Stand-in for the Tapjoy plugin: no network, so nothing is shown, no callback is sent to the
// handler object and the tap points stay at 0 (nothing is ever awarded).
public static class TapjoyPlugin
{
    public static void EnableLogging(bool enable)
    {
    }

    public static void SetCallbackHandler(string handlerName)
    {
    }

    public static void RequestTapjoyConnect(string appId, string secretKey)
    {
    }

    public static void SetUserID(string userId)
    {
    }

    public static void ShowOffers()
    {
    }

    public static void GetTapPoints()
    {
    }

    public static int QueryTapPoints()
    {
        return 0;
    }

    public static void ActionComplete(string actionId)
    {
    }

    public static void SendShutDownEvent()
    {
    }

    public static void ShowDefaultEarnedCurrencyAlert()
    {
    }

    public static void ShowFullScreenAd()
    {
    }

    public static void ShowDailyRewardAd()
    {
    }

    public static void ShowDisplayAd()
    {
    }
}
