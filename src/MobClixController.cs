using UnityEngine;

public class MobClixController
{
  public bool IsBannerVisble { get; private set; }
  
  /// <summary>
  /// Mobiclix Controller
  /// </summary>
  /// <param name="screensManager">Manager that controls visibility of screens. Need for hiding/showing of ads</param>
  public MobClixController( IScreensManager screensManager )
  {
    screensManager.ScreenFocused += new System.Action<GenericScreenBase>( ScreensManager_ScreenFocused );
    IsBannerVisble = false;
  }
  
  /// <summary>
  /// List screens decide by their type, material list screens always try to show the banner, and
  /// every other screen hides it.
  /// </summary>
  private void ScreensManager_ScreenFocused( GenericScreenBase screen )
  {
    var listScreen = screen as ListScreen;
    
    if ( listScreen != null )
    {
      ListScreenFocused( listScreen );
    }
    else if (screen is ListMaterialScreen)
    {
      ShowBanner();
    }
    else
    {
      HideBanner();
    }
  }
  
  private void ListScreenFocused( ListScreen listScreen )
  {
    switch ( listScreen.GetListScreenType() )
    {
    // These list types leave the banner in whatever state it already has.
    case ListScreenType.PackageList:
    case ListScreenType.Market:
    case ListScreenType.PurchasePackage:
    case ListScreenType.Portfolio:
    case ListScreenType.Archive:
    case ListScreenType.Boutique_PortfolioForSale:
      break;
    case ListScreenType.Design_CatalogueForCreation:
      ShowBanner();
      break;
    }
  }
  
  private void ShowBanner()
  {
    // From game design perspective - ads should be displayed only after Level 3 and ONLY if the user has never made any IAPs 
    if ( IsBannerVisble || AppModel.Instance.PlayerProgress.Level < 3 || AppModel.Instance.Statistics.TotalIAPs > 0 )
    {
      return;
    }
    
    IsBannerVisble = true;
    
    // In the editor only the flag is set, so Show and Hide still track visibility.
    if (Application.isEditor)
    {
      Debug.Log("MobClixController showing ad");
    }
    else
    {
      MobclixAndroid.createBanner( MobclixAndroidAd.MMA, MobclixAdPlacement.BOTTOM_BANNER );
    }
  }
  
  private void HideBanner()
  {
    // Returns early so destroyBanner is called only for a banner this controller created.
    if ( IsBannerVisble == false )
    {
      return;
    }
    Debug.Log("MobClixController hiding ad");
    
    IsBannerVisble = false;
    MobclixAndroid.destroyBanner();
  }
}
