/*
 * Connects the game to the Tapjoy plugin and turns Tapjoy points into gift cards. TapjoyProxy is a
 * MonoBehaviour whose public methods take the plugin's callbacks and re-raise them as static
 * events. TapjoyController subscribes to all of those events in its constructor, and its Start
 * registers the proxy's GameObject name as the callback target before connecting. Opening the
 * offer wall sets a flag that GetReward checks before asking for points; when points load, only
 * the amount above the stored TapjoyCredits total becomes gift cards. The flag survives through
 * the IPlistSerializable methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class TapjoyController : IPlistSerializable
{
    private const string kTapJoyAppID = "YOUR_TAPJOY_APP_ID";
    private const string kTapJoySecret = "YOUR_TAPJOY_SECRET_KEY";

    /// <summary>
    /// Set by ShowOffers and cleared by GetReward once it requests points, so each opening of the
    /// wall leads to at most one points request from GetReward.
    /// </summary>
    bool _launchedOfferWall;

    /// <summary>
    /// Each new controller adds another full set of handlers to the proxy's static events.
    /// </summary>
    public TapjoyController()
    {
        TapjoyProxy.TapjoyConnectSuccessEvent += TapjoyConnectSuccess;
        TapjoyProxy.TapjoyConnectFailEvent += TapjoyConnectFail;

        TapjoyProxy.TapPointsLoadedEvent += TapPointsLoaded;
        TapjoyProxy.TapPointsLoadedErrorEvent += TapPointsLoadedError;

        TapjoyProxy.TapPointsSpentEvent += TapPointsSpent;
        TapjoyProxy.TapPointsSpendErrorEvent += TapPointsSpendError;

        TapjoyProxy.TapPointsAwardedEvent += TapPointsAwarded;
        TapjoyProxy.TapPointsAwardErrorEvent += TapPointsAwardError;

        TapjoyProxy.CurrencyEarnedEvent += CurrencyEarned;

        TapjoyProxy.FullScreenAdLoadedEvent += FullScreenAdLoaded;
        TapjoyProxy.FullScreenAdErrorEvent += FullScreenAdError;

        TapjoyProxy.DailyRewardAdLoadedEvent += DailyRewardAdLoaded;
        TapjoyProxy.DailyRewardAdErrorEvent += DailyRewardAdError;

        TapjoyProxy.DisplayAdLoadedEvent += DisplayAdLoaded;
        TapjoyProxy.DisplayAdErrorEvent += DisplayAdError;

        TapjoyProxy.VideoAdStartEvent += VideoAdStart;
        TapjoyProxy.VideoAdErrorEvent += VideoAdError;
        TapjoyProxy.VideoAdCompleteEvent += VideoAdComplete;
    }

    #region IPlistSerializable

    public Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> serializedData = new Dictionary<string, object>();
        serializedData.Add("LaunchedOfferWall", _launchedOfferWall);
        return serializedData;
    }

    /// <summary>
    /// The flag is set to true before the key check, so data without LaunchedOfferWall leaves it
    /// set and the next GetReward requests points. A stored value that is not a bool makes the cast
    /// throw.
    /// </summary>
    public void Deserialize(Dictionary<string, object> data)
    {
        _launchedOfferWall = true;
        if (!data.ContainsKey("LaunchedOfferWall"))
        {
            return;
        }
        _launchedOfferWall = (bool)data["LaunchedOfferWall"];
    }

    #endregion

    public void ShowOffers()
    {
        TapjoyLog("ShowOffers");
        _launchedOfferWall = true;
        TapjoyPlugin.ShowOffers();
    }

    /// <summary>
    /// Asks for points only when the wall was opened since the last request; the total arrives
    /// later through TapPointsLoaded, which awards the gift cards.
    /// </summary>
    public void GetReward()
    {
        TapjoyLog("GetReward");

        if (_launchedOfferWall)
        {
            TapjoyPlugin.GetTapPoints();
            _launchedOfferWall = false;
        }
    }

    public void ShutDown()
    {
        TapjoyPlugin.SendShutDownEvent();
    }

    /// <summary>
    /// tapPoints is treated as the player's running total, so only the part above the last stored
    /// total is granted. Stored 50 and reported 70 give diff 20: 20 gift cards are added and 70 is
    /// stored. A report at or below the stored total adds nothing and leaves the stored total as it
    /// was, so the same credits are never paid out twice.
    /// </summary>
    public void AwardGiftCardFromTapPoints(int tapPoints)
    {
        PlayerProgress progress = AppModel.Instance.PlayerProgress;

        // Don't award gift cards from previously earned Tapjoy Credits
        int previousCredits = progress.TapjoyCredits;
        
        int diff = tapPoints - previousCredits;

        Debug.Log("Awarding " + diff + " Gift Cards from Tapjoy");

        if (diff > 0)
        {
            progress.AddGiftCards(diff);
            progress.SetTapjoyCredits(tapPoints);
        }
    }

    public void ActionComplete(string actionID)
    {
        TapjoyPlugin.ActionComplete(actionID);
    }

    /// <summary>
    /// Needs a TapjoyProxy in the loaded scene: FindObjectOfType supplies its GameObject name as
    /// the callback target, and with no proxy tjp is null. On Android the current thread is
    /// attached to the Java VM before any plugin call.
    /// </summary>
    public void Start()
    {
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            AndroidJNI.AttachCurrentThread();
        }

        // initialize logging and callbacks
        TapjoyPlugin.EnableLogging(false);
        TapjoyProxy tjp = (TapjoyProxy)GameObject.FindObjectOfType(typeof(TapjoyProxy));
        TapjoyPlugin.SetCallbackHandler(tjp.gameObject.name);

        if (Application.platform == RuntimePlatform.Android)
        {
            TapjoyPlugin.RequestTapjoyConnect(kTapJoyAppID, kTapJoySecret);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            TapjoyPlugin.RequestTapjoyConnect(kTapJoyAppID, kTapJoySecret);
        }

        // The user id is set after the connect request on every platform.
        string userId = AppModel.Instance.PlayerProgress.GetOrGenerateUserID();
        TapjoyPlugin.SetUserID(userId);
    }

    #region TapjoyEventDelegates

    void TapjoyError(string message)
    {
        Debug.LogError("Tapjoy Error: " + message);
    }

    void TapjoyLog(string message)
    {
        Debug.Log("Tapjoy Log: " + message);
    }

    void TapjoyConnectSuccess(string message)
    {
        TapjoyLog(message);
    }

    void TapjoyConnectFail(string message)
    {
        TapjoyError(message);
    }

    /// <summary>
    /// Reached after GetReward or VideoAdComplete requests points; the reported total is compared
    /// with the stored credits in AwardGiftCardFromTapPoints.
    /// </summary>
    void TapPointsLoaded(string message)
    {
        TapjoyLog("TapPointsLoaded: " + message + " Count = " + TapjoyPlugin.QueryTapPoints());
        AwardGiftCardFromTapPoints(TapjoyPlugin.QueryTapPoints());
    }

    void TapPointsLoadedError(string message)
    {
        TapjoyError("TapPointsLoadedError: " + message);
    }

    void TapPointsSpent(string message)
    {
        TapjoyLog("TapPointsSpent: " + message + " Count = " + TapjoyPlugin.QueryTapPoints());
    }

    void TapPointsSpendError(string message)
    {
        TapjoyError("TapPointsSpendError: " + message);
    }

    void TapPointsAwarded(string message)
    {
        TapjoyLog("TapPointsAwarded: " + message + " Count = " + TapjoyPlugin.QueryTapPoints());
    }

    void TapPointsAwardError(string message)
    {
        TapjoyError("TapPointsAwardError: " + message);
    }

    /// <summary>
    /// Lets the plugin show its own earned-currency alert; no gift cards are granted here.
    /// </summary>
    void CurrencyEarned(string message)
    {
        TapjoyLog("CurrencyEarned: " + message);
        TapjoyPlugin.ShowDefaultEarnedCurrencyAlert();
    }

    /// <summary>
    /// Each AdLoaded handler shows its ad as soon as loading finishes; the matching error handlers
    /// only log.
    /// </summary>
    void FullScreenAdLoaded(string message)
    {
        TapjoyLog("FullScreenAdLoaded: " + message);
        TapjoyPlugin.ShowFullScreenAd();
    }

    void FullScreenAdError(string message)
    {
        TapjoyError("FullScreenAdError: " + message);
    }

    void DailyRewardAdLoaded(string message)
    {
        TapjoyLog("DailyRewardAd: " + message);
        TapjoyPlugin.ShowDailyRewardAd();
    }

    void DailyRewardAdError(string message)
    {
        TapjoyError("DailyRewardAd: " + message);
    }

    void DisplayAdLoaded(string message)
    {
        TapjoyLog("DisplayAdLoaded: " + message);
        TapjoyPlugin.ShowDisplayAd();
    }

    void DisplayAdError(string message)
    {
        TapjoyError("DisplayAdError: " + message);
    }

    void VideoAdStart(string message)
    {
        //  fired when the content provider's video starts
        TapjoyLog("VideoAdStart: " + message);
    }

    void VideoAdError(string message)
    {
        //  fired when the content provider's video encounters an error
        TapjoyError("VideoAdError: " + message);
    }

    /// <summary>
    /// Requests a fresh points total after a video regardless of the offer-wall flag, so video
    /// rewards reach AwardGiftCardFromTapPoints through TapPointsLoaded.
    /// </summary>
    void VideoAdComplete(string message)
    {
        //  fired when the content provider's video completes
        TapjoyLog("VideoAdComplete: " + message);
        TapjoyPlugin.GetTapPoints();
    }

    #endregion
}

/// <summary>
/// Its public method names match the callbacks sent to the GameObject registered in
/// TapjoyController.Start, and each re-raises the static event of the same name.
/// </summary>
public class TapjoyProxy : MonoBehaviour
{
    public static event OnTapjoyDelegate TapjoyConnectSuccessEvent;
    public static event OnTapjoyDelegate TapjoyConnectFailEvent;

    public static event OnTapjoyDelegate TapPointsLoadedEvent;
    public static event OnTapjoyDelegate TapPointsLoadedErrorEvent;

    public static event OnTapjoyDelegate TapPointsSpentEvent;
    public static event OnTapjoyDelegate TapPointsSpendErrorEvent;
    
    public static event OnTapjoyDelegate TapPointsAwardedEvent;
    public static event OnTapjoyDelegate TapPointsAwardErrorEvent;

    public static event OnTapjoyDelegate CurrencyEarnedEvent;

    public static event OnTapjoyDelegate FullScreenAdLoadedEvent;
    public static event OnTapjoyDelegate FullScreenAdErrorEvent;

    public static event OnTapjoyDelegate DailyRewardAdLoadedEvent;
    public static event OnTapjoyDelegate DailyRewardAdErrorEvent;

    public static event OnTapjoyDelegate DisplayAdLoadedEvent;
    public static event OnTapjoyDelegate DisplayAdErrorEvent;

    public static event OnTapjoyDelegate VideoAdStartEvent;
    public static event OnTapjoyDelegate VideoAdErrorEvent;
    public static event OnTapjoyDelegate VideoAdCompleteEvent;

    /// <summary>
    /// A TapjoyController must exist before any callback arrives: each event is invoked directly,
    /// and an event with no subscribers is null, which throws a NullReferenceException.
    /// </summary>
    public void TapjoyConnectSuccess(string message)
    {
        TapjoyConnectSuccessEvent(message);
    }

    public void TapjoyConnectFail(string message)
    {
        TapjoyConnectFailEvent(message);
    }

    public void TapPointsLoaded(string message)
    {
        TapPointsLoadedEvent(message);
    }

    public void TapPointsLoadedError(string message)
    {
        TapPointsLoadedErrorEvent(message);
    }

    public void TapPointsSpent(string message)
    {
        TapPointsSpentEvent(message);
    }

    public void TapPointsSpendError(string message)
    {
        TapPointsSpendErrorEvent(message);
    }

    public void TapPointsAwarded(string message)
    {
        TapPointsAwardedEvent(message);
    }

    public void TapPointsAwardError(string message)
    {
        TapPointsAwardErrorEvent(message);
    }

    public void CurrencyEarned(string message)
    {
        CurrencyEarnedEvent(message);
    }

    public void FullScreenAdLoaded(string message)
    {
        FullScreenAdLoadedEvent(message);
    }

    public void FullScreenAdError(string message)
    {
        FullScreenAdErrorEvent(message);
    }

    public void DailyRewardAdLoaded(string message)
    {
        DailyRewardAdLoadedEvent(message);
    }

    public void DailyRewardAdError(string message)
    {
        DailyRewardAdErrorEvent(message);
    }

    public void DisplayAdLoaded(string message)
    {
        DisplayAdLoadedEvent(message);
    }

    public void DisplayAdError(string message)
    {
        DisplayAdErrorEvent(message);
    }

    public void VideoAdStart(string message)
    {
        VideoAdStartEvent(message);
    }

    public void VideoAdError(string message)
    {
        VideoAdErrorEvent(message);
    }

    public void VideoAdComplete(string message)
    {
        VideoAdCompleteEvent(message);
    }
}
