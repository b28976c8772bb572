/*
 * Connects game code to the Swrve analytics component. Start sets the SwrveComponent's ids and
 * servers, hooks the A/B resource and purchase callbacks, reloads cached data from a folder under
 * the app data path, requests A/B user resources and opens a session. The event methods turn
 * dictionaries into JSON with MiniJSON and queue them on the component, and PostEvents sends them
 * tagged with the player's user id and app version. Session start and session end each queue
 * user-property updates built from AppModel state before posting. Start must run before any other
 * method, because every call goes through the component it stores.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class SwrveController
{
    public const string kSwrveCoins = "coins";
    public const string kSwrveGiftCards = "giftCards";
    public const string kSwrvePremiumPackage = "premiumPackage";
    public const string kSwrveRealMoney = "realMoney";
    public const string kSwrveRealDollar = "Dollar";
    public const string kSwrvePlayerLeveledUpEvent = "PlayerLeveledUp";
    public const string PaymentProvider = "Google Play Store";
    private SwrveComponent _swrveComponent;
    /// <summary>
    /// Read once when the controller is constructed, so AppModel.Instance must already exist at
    /// that point; PostEvents sends this captured value each time.
    /// </summary>
    private int AppVersion = AppModel.Instance.AppVersion;

    public SwrveController()
    {
    }

    /// <summary>
    /// Each read checks the disk and creates the Swrve folder when it is missing, so LoadData and
    /// SaveData are always handed an existing directory. The folder name is appended straight onto
    /// DiskTools.AppDataPath with no separator added.
    /// </summary>
    private string SwrvePath
    {
        get
        {
            string path = DiskTools.AppDataPath + "Swrve";
            if (!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// The component's fields are set before ApplySettings so the call sees them, and the handlers
    /// are subscribed before LoadABTests issues its request. Calling Start a second time would
    /// subscribe both handlers again.
    /// </summary>
    public void Start(SwrveComponent swrve)
    {
        Debug.Log("ADVERTISEMENT-MARKETING Swrve Start");
        _swrveComponent = swrve;
        if (SwrvePath == null || SwrvePath.Length == 0)
        {
            Debug.LogError("Error Swrve path is clean " + SwrvePath);
        }
        _swrveComponent.gameId = MarketingSettings.SwrveGameId;
        _swrveComponent.apiKey = MarketingSettings.SwrveApiKey;
        // Debug builds send events to the debug events host; release builds use the production
        // host.
        if (Debug.isDebugBuild)
        {
            _swrveComponent.eventsServer = "https://debug.api.swrve.com";
        }
        else
        {
            _swrveComponent.eventsServer = "https://api.swrve.com";
        }

        _swrveComponent.abTestServer = "https://abtest.swrve.com";
        _swrveComponent.ApplySettings();

        // Answers to the Swrve_GetABUserResources request made in LoadABTests come back through
        // this event.
        _swrveComponent.ABUserResourcesRecived += ABUserResourcesRecived;

        // From here on, every successful in-app purchase also queues a user update with the days
        // since first launch.
        InAppPurchaseController.PurchaseSucceeded += SendFirstIAPPayload;
        
        // Order: restore cached data, request A/B resources, then queue the session start and
        // post.
        LoadData();
        LoadABTests();
        AddSessionStart();
    }

    /// <summary>
    /// Serializes the payload with MiniJSON and hands it to the component under eventName; sending
    /// is left to PostEvents.
    /// </summary>
    public void AddNamedEvent(string eventName, Dictionary<string, object> eventDict)
    {
        string eventJsonString = DictToJSON(eventDict);
        Debug.Log("Event Name = " + eventName + " EventJsonString = " + eventJsonString);
        _swrveComponent.Swrve_AddNamedEvent(eventName, eventJsonString);
    }

    /// <summary>
    /// Same path as AddNamedEvent but for user-property updates; every Send helper below funnels
    /// through here.
    /// </summary>
    public void AddUserUpdateEvent(Dictionary<string, object> eventDict)
    {
        string UserUpdateEvent = DictToJSON(eventDict);

        _swrveComponent.Swrve_AddUserUpdateEvent(UserUpdateEvent);
    }

    /// <summary>
    /// Tags the post with the user id from PlayerProgress and the AppVersion captured at
    /// construction.
    /// </summary>
    public void PostEvents()
    {
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        _swrveComponent.Swrve_PostEvents(progress.GetOrGenerateUserID(), AppVersion);
    }

    /// <summary>
    /// The session-start event is queued before the launch properties, and both go out in the
    /// single PostEvents call at the end.
    /// </summary>
    public void AddSessionStart()
    {
        _swrveComponent.Swrve_AddSessionStart();

        SendInitialLaunchProperties();
        PostEvents();
    }

    /// <summary>
    /// User properties are queued before the session-end event, then PostEvents sends both
    /// together.
    /// </summary>
    public void AddSessionEnd()
    {
        SendUserProperties();
        _swrveComponent.Swrve_AddSessionEnd();
        PostEvents();
    }

    public void LoadData()
    {
        // Uses the same folder as SaveData, so data written there is what the next LoadData reads.
        _swrveComponent.Swrve_LoadData(SwrvePath);
    }

    public void SaveData()
    {
        _swrveComponent.Swrve_SaveData(SwrvePath);
    }

    /// <summary>
    /// Requests A/B resources for the current user id; the result arrives through
    /// ABUserResourcesRecived, subscribed in Start.
    /// </summary>
    public void LoadABTests()
    {
        Debug.LogWarning("Load ABTests");
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        if (progress == null)
        {
            Debug.LogError("Error: PlayerProgress at SwrveController = NULL");
        }
        if (_swrveComponent == null)
        {
            Debug.LogError("Error: _swrveComponent  at SwrveController = NULL");
        }
        _swrveComponent.Swrve_GetABUserResources(progress.GetOrGenerateUserID());
    }

    /// <summary>
    /// Parses AbTestResult the same way ABUserResourcesRecived parses its own field and passes the
    /// list to ABTestsManager.ApplyABTest.
    /// </summary>
    private void ABTestsRecived()
    {
        Debug.LogWarning(" ABTestsRecived: abTestId = " + _swrveComponent.AbTestId + " abTestResult = " + _swrveComponent.AbTestResult);
        //разбор полученного JSON описания AB тестов
        if (_swrveComponent.AbTestResult == null)
        {
            Debug.LogError("ABTestsRecived error - clear Json");
            return;
        }
        object dictJson = (Json.Deserialize(_swrveComponent.AbTestResult));
        if (dictJson == null)
        {
            Debug.LogError("ABTestsRecived error - wrong Json");
            return;
        }
        ABTestsManager.ApplyABTest(dictJson as List<object>);
    }

    /// <summary>
    /// A null result, or text that MiniJSON cannot parse, is logged and ApplyUserResources is not
    /// called.
    /// </summary>
    private void ABUserResourcesRecived()
    {
        Debug.LogWarning(" ABUserResourcesRecived: abTestId = " + _swrveComponent.AbTestId + " abTestResult = " + _swrveComponent.AbUserResourcesResult);
        //разбор полученного JSON описания AB тестов
        if (_swrveComponent.AbUserResourcesResult == null)
        {
            Debug.LogError("ABUserResourcesRecived error - clear Json");
            return;
        }
        object dictJson = (Json.Deserialize(_swrveComponent.AbUserResourcesResult));
        if (dictJson == null)
        {
            Debug.LogError("ABUserResourcesRecived error - wrong Json");
            return;
        }
        // The as cast expects a top-level JSON array; a top-level JSON object turns into null here
        // and is passed on as null.
        ABTestsManager.ApplyUserResources(dictJson as List<object>);
    }

    /// <summary>
    /// Records an item bought with an in-game currency; quantity defaults to one when omitted.
    /// </summary>
    public void Purchase(string item, string currency, int cost, int quantity = 1)
    {
        _swrveComponent.Swrve_AddPurchaseItemEvent(item, currency, cost, quantity);
    }

    public void BuyIn(string paymentProvider, string rewardCurrency, int rewardAmount, double localCost, string localCurrency)
    {
        _swrveComponent.Swrve_AddBuyInEvent(PaymentProvider, rewardCurrency,
            rewardAmount, localCost, localCurrency);
    }

    public void CurrencyGiven(string givenCurrency, double amount)
    {
        _swrveComponent.Swrve_AddCurrencyGivenEvent(givenCurrency, amount);
    }

    private string DictToJSON(Dictionary<string, object> dict)
    {
        return Json.Serialize(dict);
    }

    /// <summary>
    /// Sends first-launch day, month, year and Unix seconds as separate user properties together
    /// with the user id. Dictionary.Add throws on a repeated key, so each key here must stay
    /// distinct.
    /// </summary>
    private void SendInitialLaunchProperties()
    {
        Dictionary<string, object> UserUpdatesDict = new Dictionary<string, object>();

        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        UserUpdatesDict.Add("user_id", progress.GetOrGenerateUserID());

        DateTime firstLaunch = AppModel.Instance.FirstLaunchTime;
        UserUpdatesDict.Add("First_Launch_Day", firstLaunch.Day);
        UserUpdatesDict.Add("First_Launch_Month", firstLaunch.Month);
        UserUpdatesDict.Add("First_Launch_Year", firstLaunch.Year);
        UserUpdatesDict.Add("First_Launch_EpochTime", GetEpochTime(firstLaunch));

        AddUserUpdateEvent(UserUpdatesDict);
    }

    /// <summary>
    /// Whole days between first launch and now. If first launch was 2.7 days ago the difference is
    /// -2.7 days, the int cast truncates it to -2, and Math.Abs turns that into 2.
    /// </summary>
    private void SendFirstIAPPayload(string productId)
    {
        Dictionary<string, object> UserUpdatesDict = new Dictionary<string, object>();
        int daysSinceFirstLaunch = Math.Abs((int)(AppModel.Instance.FirstLaunchTime - DateTime.UtcNow).TotalDays);
        UserUpdatesDict.Add("First_IAP_Days_Since_Launch", daysSinceFirstLaunch);

        AddUserUpdateEvent(UserUpdatesDict);
    }

    /// <summary>
    /// Builds one user update holding device identifiers and the counters from
    /// AppModel.Instance.Statistics; each key must stay distinct because Dictionary.Add throws on
    /// duplicates.
    /// </summary>
    private void SendUserProperties()
    {
        Dictionary<string, object> UserUpdatesDict = new Dictionary<string, object>();

        Statistics stats = AppModel.Instance.Statistics;

        // Device fields come from Unity's SystemInfo plus the Android helper classes.
        UserUpdatesDict.Add("Device_Type", SystemInfo.deviceModel);
        UserUpdatesDict.Add("OS", SystemInfo.operatingSystem);
        UserUpdatesDict.Add("IP", Utilities.Instance().NetTool.IP);
        UserUpdatesDict.Add("MAC", AndroidWiFiManager.GetMAC());
        UserUpdatesDict.Add("IMEI", AndroidTelephonyManager.GetIMEIorMEID());
        UserUpdatesDict.Add("Android_ID", AndroidSecureManager.GetAndroidID());

        // Statistics counters follow, each under its own key.
        UserUpdatesDict.Add("GC_CurrentAmount", stats.GiftCardsCurrentAmount);
        UserUpdatesDict.Add("GC_Earned", stats.GiftCardsEarned);
        UserUpdatesDict.Add("GC_Spent", stats.GiftCardsSpent);
        UserUpdatesDict.Add("Coins_Current_Amount", stats.CoinsCurrentAmount);
        UserUpdatesDict.Add("Coins_Earned", stats.CoinsEarned);
        UserUpdatesDict.Add("Coins_Spent", stats.CoinsSpent);
        UserUpdatesDict.Add("Packages_Purchased_IDs", stats.PackagesPurchasedIDs);
        Debug.Log("SwrveController - PackagesPurchasedIDs: " + stats.PackagesPurchasedIDs);
        UserUpdatesDict.Add("Packages_Purchased_Time", stats.PackagesPurchasedTime);
        UserUpdatesDict.Add("Player_Level", stats.PlayerLevel);
        UserUpdatesDict.Add("Total_ChartboostAds_Clicked", stats.TotalChartboostAdsClicked);
        UserUpdatesDict.Add("Total_Clients_Unlocked_With_GC", stats.TotalClientsUnlockedWithGC);
        UserUpdatesDict.Add("Total_Client_Requests_Completed", stats.TotalClientRequestsCompleted);
        UserUpdatesDict.Add("Total_Client_Requests_Purchased", stats.TotalClientRequestsPurchased);
        UserUpdatesDict.Add("Total_Clothes_Racks", stats.TotalClothesRacks);
        UserUpdatesDict.Add("Total_Decorations_Used", stats.TotalDecorationsUsed);
        UserUpdatesDict.Add("Total_Designs_Made", stats.TotalDesignsMade);
        UserUpdatesDict.Add("Total_Designs_Purchased", stats.TotalDesignsPurchased);
        UserUpdatesDict.Add("Total_Floors", stats.TotalFloors);
        UserUpdatesDict.Add("Total_GCPacksPurchased", stats.TotalGCPacksPurchased);
        Debug.Log("SwrveController - TotalGCPacksPurchased: " + stats.TotalGCPacksPurchased);
        UserUpdatesDict.Add("Total_GCtoCoins_Conversions_Done", stats.TotalGCtoCoinsConversionsDone);
        UserUpdatesDict.Add("Total_IAPs", stats.TotalIAPs);
        Debug.Log("SwrveController - TotalIAPs: " + stats.TotalIAPs);
        UserUpdatesDict.Add("Total_Ingame_Minutes", stats.TotalIngameMinutes);
        UserUpdatesDict.Add("Total_Materials_Used", stats.TotalMaterialsUsed);
        UserUpdatesDict.Add("Total_Names_Customized", stats.TotalNamesCustomized);
        UserUpdatesDict.Add("Total_Outfits_Created", stats.TotalOutfitsCreated);
        UserUpdatesDict.Add("Total_PremiumPacksPurchased", stats.TotalPremiumPacksPurchased);
        Debug.Log("SwrveController - TotalPremiumPacksPurchased: " + stats.TotalPremiumPacksPurchased);
        UserUpdatesDict.Add("Total_Premium_Commissions_Completed", stats.TotalPremiumCommissionsCompleted);
        UserUpdatesDict.Add("Total_Productions_Started", stats.TotalProductionsStarted);
        UserUpdatesDict.Add("Total_Productions_Started_By_Length", stats.TotalProductionsStartedByLength);
        UserUpdatesDict.Add("Total_Sessions", stats.TotalSessions);
        UserUpdatesDict.Add("Total_ShareOnFB", stats.TotalShareOnFB);
        UserUpdatesDict.Add("Total_Single_Use_Decorations_Used", stats.TotalSingleUseDecorationsUsed);
        UserUpdatesDict.Add("Total_Single_Use_Materials_Used", stats.TotalSingleUseMaterialsUsed);
        UserUpdatesDict.Add("Total_Tapjoy_Credits", stats.TotalTapjoyCredits);
        UserUpdatesDict.Add("Total_SponsorPay_Credits", stats.TotalSponsorPayCredits);
        UserUpdatesDict.Add("Total_NativeX_Credits", stats.TotalW3iCredits);
        // Version is the one value converted with ToString here; the rest go to MiniJSON as they
        // are.
        UserUpdatesDict.Add("Version", stats.Version.ToString());
        UserUpdatesDict.Add("GoalsCompleted_Long_Count_List", stats.GoalsCompletedLongCountList);
        UserUpdatesDict.Add("GoalsCompleted_Long_Index_List", stats.GoalsCompletedLongIndexList);
        UserUpdatesDict.Add("GoalsCompleted_Medium_Count_List", stats.GoalsCompletedMediumCountList);
        UserUpdatesDict.Add("GoalsCompleted_Medium_Index_List", stats.GoalsCompletedMediumIndexList);
        UserUpdatesDict.Add("GoalsCompleted_Short_Count_List", stats.GoalsCompletedShortCountList);
        UserUpdatesDict.Add("GoalsCompleted_Short_Index_List", stats.GoalsCompletedShortIndexList);
        UserUpdatesDict.Add("GoalsSkipped_Long_Count_List", stats.GoalsSkippedLongCountList);
        UserUpdatesDict.Add("GoalsSkipped_Long_Index_List", stats.GoalsSkippedLongIndexList);
        UserUpdatesDict.Add("GoalsSkipped_Medium_Count_List", stats.GoalsSkippedMediumCountList);
        UserUpdatesDict.Add("GoalsSkipped_Medium_Index_List", stats.GoalsSkippedMediumIndexList);
        UserUpdatesDict.Add("GoalsSkipped_Short_Count_List", stats.GoalsSkippedShortCountList);
        UserUpdatesDict.Add("GoalsSkipped_Short_Index_List", stats.GoalsSkippedShortIndexList);

        AddUserUpdateEvent(UserUpdatesDict);
    }

    /// <summary>
    /// Counts seconds since an epoch start with unspecified DateTimeKind, so any Kind on the
    /// argument is ignored by the subtraction, and the cast drops the fraction. One day and 30.9
    /// seconds after the epoch start gives 86430.9 seconds, returned as 86430.
    /// </summary>
    private long GetEpochTime(DateTime firstLaunchTime)
    {
        DateTime epochStart = new DateTime(1970, 1, 1);

        TimeSpan ElapsedTime = firstLaunchTime - epochStart;
        return (long) ElapsedTime.TotalSeconds;
    }
}
