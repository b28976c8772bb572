/*
 * Unity component that routes offer-wall requests to the configured provider and credits rewards
 * reported by SponsorPay. On device, Start subscribes to the plugin's coin-delta event, and every
 * resume from pause asks for new coins, so credit arrives through
 * SponsorPayPlugin_OnDeltaOfCoinsReceived. While enabled, it listens for tutorial completion and
 * reports that action to each provider. In the editor, Start, resume handling and ShowOfferWall
 * skip the plugin and only return or log.
 */
using UnityEngine;
using System.Collections;

using SponsorPay;

public class OfferWallController : MonoBehaviour 
{
  /// <summary>
  /// Tapjoy unless changed through the property; ShowOfferWall reads it on every call.
  /// </summary>
  private OfferWallProviderType _offerWallProvider = OfferWallProviderType.Tapjoy;
  public OfferWallProviderType OfferWallProvider
  {
    get { return _offerWallProvider; }
    set { _offerWallProvider = value; }
  }
  
	void Start () 
  {
    if (Application.isEditor)
    {
      return;
    }
    
    // Subscribed only on device, so no rewards can arrive in the editor.
    SponsorPayPluginMonoBehaviour.PluginInstance.OnDeltaOfCoinsReceived += new DeltaOfCoinsResponseReceivedHandler(SponsorPayPlugin_OnDeltaOfCoinsReceived);
	}
  
  /// <summary>
  /// Paired with OnDisable so the tutorial event never reaches a disabled component.
  /// AppModel.Instance has to exist before this component is enabled.
  /// </summary>
  private void OnEnable()
  {
    AppModel.Instance.Tutorial.OnTutorialCompleted += TutorialComplete;
  }

  private void OnDisable()
  {
    AppModel.Instance.Tutorial.OnTutorialCompleted -= TutorialComplete;
  }
  
  void Awake()
  {
  }
  
  void OnApplicationPause( bool pause )
  {
      if (Application.isEditor)
      {
        return;
      }
      
      // Runs only on resume (pause is false). The SponsorPay reply comes back through the
      // coin-delta event.
      if (!pause)
      {
        // Request SponsorPay coins on resume
        PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
        string userID = playerProgress.GetOrGenerateUserID();
        SponsorPayPluginMonoBehaviour.PluginInstance.RequestNewCoins(MarketingSettings.SponsorPayAppId, userID, MarketingSettings.SponsorPaySecurityToken);
        
        print ("app resume");
      }
  }
  
	/// <summary>
	/// The delta is cast to int, which truncates, so 2.9 adds 2. The same amount goes to the
	/// gift-card balance and to the SponsorPay credit count.
	/// </summary>
	void SponsorPayPlugin_OnDeltaOfCoinsReceived(double deltaOfCoins, string transactionId)
	{
    print ("SponsorPay CoinsReceived " + deltaOfCoins + " " + transactionId);
    
    PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
    playerProgress.AddGiftCards( (int) deltaOfCoins );
    playerProgress.AddSponsorPayCredits( (int) deltaOfCoins );
  
  }
  
  public void ShowOfferWall()
  {
    if(Application.isEditor)
      {
          Debug.Log(_offerWallProvider + " offerwall");
      }
    else
      {
        // Any provider value not listed falls to the default case, which only logs an error.
        switch(_offerWallProvider)
        {
          case OfferWallProviderType.Tapjoy:
          {
            App.Controller.TapjoyController.ShowOffers();
            break;
          }
            
          case OfferWallProviderType.SponsorPay:
          {
            PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
            string userID = playerProgress.GetOrGenerateUserID();
            SponsorPayPluginMonoBehaviour.PluginInstance.LaunchOfferWall(MarketingSettings.SponsorPayAppId, userID);
            break;
          }
                
          case OfferWallProviderType.W3i:
          {
            App.Controller.W3iController.ShowOfferWall();
            break;
          }
            
          default:
          {
            Debug.LogError("No provider set!");
            break;
          }
        }
      }
  }
  
  void TutorialComplete()
  {
    App.Controller.W3iController.ActionTaken(272);
    
    App.Controller.TapjoyController.ActionComplete(MarketingSettings.TapJoyApp_Action_CompleteTutorial);
    
    SponsorPayServerTwoServerActionTracking("YOUR_SPONSORPAY_ACTIONS_APP_ID", MarketingSettings.SponsorPayCampaignActionID);
  }
  
  /// <summary>
  /// Runs only on Android. It builds a GET URL with escaped device identifiers and sends it from a
  /// coroutine.
  /// </summary>
  void SponsorPayServerTwoServerActionTracking(string appID, string actionID)
  {
    
    if(Application.platform != RuntimePlatform.Android)
    {
      Debug.LogWarning ("SponsorPayServerTwoServerActionTracking: unsupported platform");
      return;
    }
    
    string actionRequest = MarketingSettings.SponsorPayServerTwoServer + "?appid=" + appID
    + "&action_id=" + actionID + "&answer_received=0" +
    "&device_id=" + WWW.EscapeURL(AndroidTelephonyManager.GetIMEIorMEID()) +
    "&android_id=" + WWW.EscapeURL(AndroidSecureManager.GetAndroidID()) +
    "&mac_address=" + WWW.EscapeURL(AndroidWiFiManager.GetMAC());
    
    Debug.LogWarning("TEST SPAction = " + actionRequest);
    
    WWW spGetActionTrackingWww = new WWW(actionRequest);    
    StartCoroutine (CoroutineSponsorPayServerTwoServerActionTracking (spGetActionTrackingWww));
  }
  
  IEnumerator CoroutineSponsorPayServerTwoServerActionTracking (WWW spGetActionTrackingWww)
  {
    // Waits until the request finishes; a null error means it succeeded.
    yield return spGetActionTrackingWww;
    
    if(spGetActionTrackingWww.error == null)
    {
      Debug.Log("SponsorPayServerTwoServerActionTracking Ok!: " + spGetActionTrackingWww.text);
    }
    else
    {
      Debug.LogError("SponsorPayServerTwoServerActionTracking Error: " + spGetActionTrackingWww.error);
    }
  }
}
