/// <summary>
/// Holds compile-time settings for several marketing and analytics services, grouped by service:
/// app and game IDs, keys and tokens, server endpoints, app identity strings, and campaign or
/// action IDs tied to completing the tutorial. Every member is a public const, so C# copies each
/// value into the code that reads it when that code is compiled. A changed value takes effect only
/// after the callers are rebuilt.
/// </summary>
public class MarketingSettings {

    // Swrve

    public const int SwrveGameId = 0;

    public const string SwrveApiKey = "YOUR_SWRVE_API_KEY";

    public const string SwrveEventsDebugServer = "http://debug.api.swrve.com";

    public const string SwrveEventsServer = "http://api.swrve.com";

    public const string SwrvABTestServer = "http://abtest.swrve.com";

    // Tapjoy

    public const string TapJoyAppID = "YOUR_TAPJOY_APP_ID";

    public const string TapJoySecret = "YOUR_TAPJOY_SECRET";

    public const string TapJoyApp_Action_CompleteTutorial = "YOUR_TAPJOY_ACTION_ID";

    // Flurry

    public const string FlurryAppID = "YOUR_FLURRY_APP_ID";

    // W3i

    public const int W3iAppID = 0;

    public const string W3iPublisherId = "";

    public const string W3iAppName = "Fashion Star Boutique";

    public const string W3iAppPackageName = "com.example.fsb";

    public const string W3iCampaignName_CompleteTutorial = "FSB_CPA.android";

    public const int W3iCampaignID_CompleteTutorial = 0;

    // SponsorPay

    public const string SponsorPayAppId = "YOUR_SPONSORPAY_APP_ID";

    public const string SponsorPaySecurityToken = "YOUR_SPONSORPAY_SECURITY_TOKEN";

    public const string SponsorPayCampaignAppID = "YOUR_SPONSORPAY_CAMPAIGN_APP_ID";
    
    public const string SponsorPayCampaignActionID = "COMPLETETUTORIAL_1";

    public const string SponsorPayServerTwoServer = "http://service.sponsorpay.com/actions/v2";
}
