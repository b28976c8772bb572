/*
 * Drives the in-game shop: it opens the market list, asks for confirmation, and spends or grants
 * coins and gift cards through PlayerProgress. Real-money buys go through InAppPurchaseController,
 * whose static events are subscribed in the constructor. Their handlers resolve the store product
 * ID to a gift-card pack or a fashion package and apply it, then save AppModel on success or
 * refund. Selection state is kept between steps (current tab, chosen item, package or clothes
 * model under confirmation, callbacks to run afterwards), so popup answers act on what was last
 * chosen. When a balance is short, ShowGetMorePopup offers to reopen the market on the matching
 * tab.
 */
using Fashion;
using UnityEngine;

public class MarketController
{
  public delegate void OnPackagePurchasedDelegate( Package package );
  public delegate void OnPackagePurchasedBackDelegate ();
  public delegate void OnClothesPurchasedDelegate ();
  
  /// <summary>
  /// Updated by OnCategorySelected. OnPackageChoosed uses it to decide how to cast the chosen item,
  /// so it has to match the tab the list is showing.
  /// </summary>
  private MarketCategory _currentMarketCategory = MarketCategory.Packages;
  private Package _currentPackage = null;
  private ClothesModel _currentClothesModel = null;
  /// <summary>
  /// Blocks a second store purchase while one is pending. It is set just before PurchaseProduct and
  /// cleared by the succeeded, failed, refunded and canceled handlers.
  /// </summary>
  private bool _isPurchasing = false;
  /// <summary>
  /// Last item chosen in the market list. OnCoinsPurchaseOkay reads it after the confirmation popup
  /// closes, because that popup callback takes no argument.
  /// </summary>
  private object _currentOnPackageChoosedObject;
  private OnPackagePurchasedDelegate _onPackagePurchasedDelegate;
  private OnPackagePurchasedBackDelegate _onPackagePurchasedBackDelegate;
  private OnClothesPurchasedDelegate _onClothesPurchasedDelegate;
  /// <summary>
  /// Tab remembered by ShowGetMorePopup so that OnGetMoreSelection can open the market on it.
  /// </summary>
  private GetMoreType _currentGetMoreType;
  
  public MarketController()
  {
    // Each new instance adds its own handlers to these static events; none are removed in this
    // class.
    InAppPurchaseController.PurchaseCanceled += new OnPurchaseDelegate(InAppPurchaseController_PurchaseCanceled);
    InAppPurchaseController.PurchaseRefunded += new OnPurchaseDelegate(InAppPurchaseController_PurchaseRefunded);
    InAppPurchaseController.PurchaseSucceeded += new OnPurchaseDelegate(InAppPurchaseController_PurchaseSucceeded);
    InAppPurchaseController.PurchaseFailed += new OnPurchaseDelegate(InAppPurchaseController_PurchaseFailed);
    InAppPurchaseController.RestorePurchasesSucceed += new System.Action( InAppPurchaseController_RestorePurchasesSucceed );
    InAppPurchaseController.RestorePurchasesFailed += new OnRestorePurchasesFailedDelegate(InAppPurchaseController_RestorePurchasesFailed);
  }
  
  private void InAppPurchaseController_RestorePurchasesFailed( string error )
  {
    Debug.LogError( "Restore purchases failed with message: " + error );

    Popup.ShowWarning( "Sorry", "Your request cannot be completed. Please try again later. Sorry for the inconvenience.", string.Empty );
  }
  
  private void InAppPurchaseController_RestorePurchasesSucceed()
  {
    Popup.ShowWarning( "Hooray!", "All your purchases have been restored!", string.Empty );
    
    // Saves the model after a restore so any state the restore changed is written out.
    AppModel.Instance.Serialize();
  }
  
  
  private void InAppPurchaseController_PurchaseFailed(string storeProductId)
  {
    Popup.ShowWarning( "Sorry", "Your purchase cannot be completed. Please try again later. Sorry for the inconvenience.", string.Empty );
    
    // Clears the guard so the user can start another purchase.
    _isPurchasing = false;
  }

  private void InAppPurchaseController_PurchaseSucceeded(string storeProductId)
  {
    AppModel.Instance.PlayerProgress.StartPurchases();
    
    // Gift-card packs are credited to the balance; fashion packages are unlocked and may close the
    // purchase screen.
    ProcessFashionPackageOrGiftCardsPackageByStoreId( 
      storeProductId, 
      
      ( CurrencyPackGiftCards giftCardsPackage) => { OnGiftCardsPurchaseSucceed( giftCardsPackage ); },
      
      ( Package fashionPackage ) => { OnFashionPackagePurchaseSucceed ( fashionPackage ); }
      
    );

    _isPurchasing = false;
    
    // Saves after crediting so a granted pack is kept across a restart.
    AppModel.Instance.Serialize();
  }

  private void InAppPurchaseController_PurchaseRefunded(string storeProductId)
  {
    // Resolves the product the same way as a success, but each branch only writes to the log.
    ProcessFashionPackageOrGiftCardsPackageByStoreId( 
      storeProductId, 
      
      ( CurrencyPackGiftCards giftCardsPackage) =>
      {
        Debug.Log( "Purchase refunded giftcards " + giftCardsPackage.Amount );
        Debug.LogError( "Not implemented." );
      },
      
      ( Package fashionPackage ) => 
      {
        Debug.Log( "Purchase refunded FashionPackage " + fashionPackage.Name );
        Debug.LogError( "Not implemented." );        
      }
      
    );
    
    _isPurchasing = false;
    
    AppModel.Instance.Serialize();
  }

  private  void InAppPurchaseController_PurchaseCanceled(string storeProductId)
  {
    // Only logs the product; unlike the succeeded and refunded handlers, no save follows.
    ProcessFashionPackageOrGiftCardsPackageByStoreId( 
      storeProductId, 
      
      ( CurrencyPackGiftCards giftCardsPackage) => { Debug.Log( "Purchase canceled giftcards " + giftCardsPackage.Amount ); },
      
      ( Package fashionPackage ) => { Debug.LogError( "Purchase canceled FashionPackage " + fashionPackage.Name ); }
      
    );
    
    _isPurchasing = false;
  }
  
  /// <summary>
  /// Looks the store ID up in both catalogues and calls at most one callback. Both lookups run
  /// before either check. A gift-card pack wins if both match, and if neither matches an error is
  /// logged and nothing is applied.
  /// </summary>
  private void ProcessFashionPackageOrGiftCardsPackageByStoreId( string storeProductId, System.Action<CurrencyPackGiftCards> processGiftCardsPackage, System.Action<Package> processFashionPackage )
  {
    CurrencyPackGiftCards giftCardsPackage = AppModel.Instance.CurrencyPacksManager.GetCurrencyPackByStoreProductID( storeProductId );
    PackagesManager packagesManager = AppModel.Instance.FashionPackagesManager;
    Package fashionPackage = packagesManager.GetPackagetByStoreProductId( storeProductId );
    
    if ( giftCardsPackage != null )
    {
      processGiftCardsPackage( giftCardsPackage );
      return;
    }
    
    if ( fashionPackage != null )
    {
      processFashionPackage( fashionPackage );
      return;
    }
    
    Debug.LogError( "ololo loook here for critical bug!" );
  }
  
  /// <summary>
  /// Values are tab indexes. OnCategorySelected casts the list's int item straight to this enum, so
  /// the order has to match the market list's tabs.
  /// </summary>
  public enum MarketCategory
  {
    Packages = 0,
    Coins = 1,
    GiftCards = 2
  }
  
  
  /// <summary>
  /// Switches an open market to a tab or opens a new one. Only Coins and GiftCards pick a tab (1
  /// and 2); None leaves index at -1. If the market is already current, ChangeCategory receives the
  /// index, -1 included. If the package purchase screen is current, nothing happens. Otherwise a
  /// fresh list is built and wired to this controller's handlers.
  /// </summary>
  public void ShowMarketList( GetMoreType getMoreType = GetMoreType.None )
  {
    int index = -1;
    
    if ( getMoreType == GetMoreType.Coins )
      index = 1;
    
    if ( getMoreType == GetMoreType.GiftCards )
      index = 2;
    
    ListScreen marketBankScreen = App.UI.ScreensManager.GetCurrentScreen() as ListScreen;
    if ( marketBankScreen != null && marketBankScreen.GetListScreenType() == ListScreenType.Market )
    {
      marketBankScreen.ChangeCategory( index );
    }
    else
    {
      // Keeps a new market from being stacked over an open package purchase screen.
      if ( marketBankScreen != null && marketBankScreen.GetListScreenType() == ListScreenType.PurchasePackage )
        return;
      
      LayeredList list = ListGenerator.CreateMarketList();
      // These handlers keep _currentMarketCategory and _currentOnPackageChoosedObject in step with
      // the list.
      list.OnSelectedCategoryInLayeredListDelegate = OnCategorySelected;
      list.OnSelectedItemInLayeredListDelegate = OnPackageChoosed;
      
      ListScreen screen =  App.Controller.ShowLayeredList( list, ListScreenType.Market ) as ListScreen;
      
      // With None, the new list opens on its default tab.
      if ( index > -1 )
        screen.SetOpenedListCategoryIndex( index );
    }
  }

  private void OnCategorySelected( object item )
  {
    // The item has to be a boxed int; unboxing any other type throws InvalidCastException.
    _currentMarketCategory = (MarketCategory)(int) item;
  }
  
  /// <summary>
  /// Meets a client with coins when the player's level has reached the client's LevelUnlocked, and
  /// with gift cards at the GameBalance rate otherwise. Example: at level 5 with LevelUnlocked 3
  /// and UnlockCost 200, 200 coins are spent; at level 2 the gift-card cost is used instead. If the
  /// spend fails, the get-more popup is shown and false is returned. On success, a tracking event
  /// is recorded and ClientsManager is told which currency paid.
  /// </summary>
  public bool TryPurchaseClientMet( Client client )
  {
    PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
    bool purchaseSuccessed;
    bool isCreditCards = false;
    
    if ( AppModel.Instance.PlayerProgress.Level >= client.LevelUnlocked )
    {
      int cost = client.UnlockCost;
      purchaseSuccessed = playerProgress.SpendCash( cost );
      if ( !purchaseSuccessed )
      {
        string message = "You do not have enough coins to set up a meeting with this client. It costs " + cost + " coins.";
        ShowGetMorePopup( GetMoreType.Coins, message );
        return false;
      }
      
      // Swrve tracking
      SwrveController swrveController = App.Controller.SwrveController;
      string eventname = "ClientMet." + client.Name;
      swrveController.Purchase(eventname, "coins", cost, 1);
      swrveController.PostEvents();      
    }    
    else
    {
      // Passed to MeetClient to record that the meeting was paid with gift cards before the level
      // requirement was met.
      isCreditCards = true;
      int cost = AppModel.Instance.GameBalance.cardCostToUnlockClient;
      purchaseSuccessed = playerProgress.SpendGiftCards( cost );
      if ( !purchaseSuccessed )
      {
        string message = "You do not have enough Gift Cards to set up a meeting with this client. It costs " + cost + " Gift Cards.";
        ShowGetMorePopup( GetMoreType.GiftCards, message );
        return false;
      }
      
      // Swrve tracking
      SwrveController swrveController = App.Controller.SwrveController;
      string eventname = "ClientMet." + client.Name;
      swrveController.Purchase(eventname, "giftCards", cost, 1);
      swrveController.PostEvents();   
    }
    
    ClientsManager clientsManager = AppModel.Instance.ClientsManager;
    clientsManager.MeetClient( client, isCreditCards );
    return true;
  }
  
  /// <summary>
  /// Handles a tap in the market list. The item's type depends on the current tab: a Package, or an
  /// int product ID for coin and gift-card packs. Coins only ask for confirmation here; the
  /// conversion itself happens in OnCoinsPurchaseOkay.
  /// </summary>
  void OnPackageChoosed( object item, object additionalItem = null )
  {
    // Stored before branching so the confirmation callback can read it later.
    _currentOnPackageChoosedObject = item;
    if ( _currentMarketCategory == MarketCategory.Packages )
    {
      var package = (Package)item;
      
      ShowPackageListToPurchase( package );
    }
    else if ( _currentMarketCategory == MarketCategory.Coins )
    {
      int currenyPackGiftCardsProductId = (int)item;
      CurrencyPacksManager currencyPacksManager = AppModel.Instance.CurrencyPacksManager;
      CurrencyConversionPack currencyConversionPack = currencyPacksManager.GetCurrencyConversionPackByProductID( currenyPackGiftCardsProductId );
      
      int coinsCount = currencyConversionPack.GetCoinsCountForGivenGiftCards();
      int cost = currencyConversionPack.Cost;
      
      const string ASK_USER_TO_CONFIRM_PURCHASE_COINS = "Purchase {0} coins for {1} \nGift Cards?";
      string message = string.Format( ASK_USER_TO_CONFIRM_PURCHASE_COINS, coinsCount, cost );
      Popup.Show( "Confirm Purchase", message, "No", "Yes", null, OnCoinsPurchaseOkay );
    }
    else if ( _currentMarketCategory == MarketCategory.GiftCards )
    {
      int currenyPackGiftCardsProductId = (int)item;
      
      // Negative IDs mark the free entry, which opens the offer wall. For example, -1 never
      // reaches the pack lookup.
      if ( currenyPackGiftCardsProductId < 0 )
      {
        OnFreeGiftCards();
        return;
      }
      
      CurrencyPacksManager currencyPacksManager = AppModel.Instance.CurrencyPacksManager;
      CurrencyPackGiftCards currencyPack = currencyPacksManager.GetCurrencyPackByProductID( currenyPackGiftCardsProductId );
        
      // In the editor there is no store, so the pack is credited directly. No save and no
      // _isPurchasing change follow.
      if(Application.isEditor)
      {
        Debug.Log( "purchasing gift cards package without billing system (Unity editor) " + currencyPack.Amount );
        OnGiftCardsPurchaseSucceed( currencyPack );
      }
      else
      {
        // A tap while a store purchase is pending is ignored. The flag is cleared by the store
        // event handlers.
        if ( !_isPurchasing )
        {
          _isPurchasing = true;
          InAppPurchaseController.PurchaseProduct( currencyPack.StoreProductID );
        }
      }
    }
  }
  
  public void OnFreeGiftCards()
  {
    App.Controller.OfferWallController.ShowOfferWall();
  }

  /// <summary>
  /// Re-reads the pack from the ID saved in OnPackageChoosed, then converts gift cards to coins
  /// through ConvertGiftCardsToCoins, whose result says whether the player could pay. On a
  /// shortfall, the gift-card get-more popup is shown. On success, a tracking event records
  /// coinsCount as the quantity bought.
  /// </summary>
  private void OnCoinsPurchaseOkay()
  {
    // Null here means the confirmation fired without an item having been chosen first.
    if ( _currentOnPackageChoosedObject == null )
    {
      Debug.LogError( "_currentOnPackageChoosedObject is null at OnCoinsPurchaseOkay" );
      return;
    }

    int currenyPackCoinsProductId = (int)_currentOnPackageChoosedObject;
    CurrencyPacksManager currencyPacksManager = AppModel.Instance.CurrencyPacksManager;
    CurrencyConversionPack currencyConversionPack = currencyPacksManager.GetCurrencyConversionPackByProductID( currenyPackCoinsProductId );
    
    int coinsCount = currencyConversionPack.GetCoinsCountForGivenGiftCards();
    int cost = currencyConversionPack.Cost;
    
    bool purchaseSuccessed = AppModel.Instance.PlayerProgress.ConvertGiftCardsToCoins( cost, coinsCount );
    
    
    if ( !purchaseSuccessed )
    {
      string message = "You do not have enough Gift\nCards to make this purchase. It\n costs " + cost + " Gift Cards.";
      ShowGetMorePopup( GetMoreType.GiftCards, message );
    }
    else
    {      
      // Swrve tracking
      SwrveController swrveController = App.Controller.SwrveController;
      string eventname = "Coins.Amount=" + coinsCount;
      swrveController.Purchase(eventname, "giftCards", cost, coinsCount);
      swrveController.PostEvents();  
    }
  }
  
  /// <summary>
  /// Opens the purchase screen for one package and stores the package and optional callbacks for
  /// later. These fields are overwritten on every call, so a later call replaces earlier callbacks.
  /// OnFashionPackagePurchaseSucceed runs them only if the bought package is still _currentPackage.
  /// </summary>
  public void ShowPackageListToPurchase( Package package, OnPackagePurchasedDelegate onPackagePurchasedDelegate = null, OnPackagePurchasedBackDelegate onPackagePurchasedBackDelegate = null )
  {
    _currentPackage = package;
    _onPackagePurchasedDelegate = onPackagePurchasedDelegate;
    _onPackagePurchasedBackDelegate = onPackagePurchasedBackDelegate;
    
    LayeredList list = ListGenerator.CreatePackageList( package, true, false );
    list.OnBottomButtonClickDelegate = OnPurchasePack;
    list.OnCloseByBackDelegate = OnPurchasePackBack;
    list.OnSelectedItemInLayeredListDelegate = OnPackageItemSelected;
    
    list.SetButton("Purchase Pack", true);
    // F2 gives two decimals, so a price of 1.5 shows as $1.50.
    list.SetSignboard( string.Format("ALL THIS FOR JUST ${0:F2}", package.PremiumPrice));
    list.Title = package.Name;
    
    App.Controller.ShowLayeredList( list, ListScreenType.PurchasePackage );
  }
  
  /// <summary>
  /// Only ClothesModel items open the confirmation screen; other item types in the package list are
  /// ignored.
  /// </summary>
  private void OnPackageItemSelected( object item, object additionalItem = null )
  {
    if ( item is ClothesModel )
    {
      var model = (Fashion.ClothesModel)item;
      
      App.Controller.ShowConfirmationClothesModelScreen( ConfirmClothesScreenType.Purchase, model  );
    }
  }
  
  /// <summary>
  /// Buys _currentPackage: directly in the editor, otherwise through the store unless a purchase is
  /// already pending. The store result arrives later through
  /// InAppPurchaseController_PurchaseSucceeded.
  /// </summary>
  private void OnPurchasePack( object item = null, object additionalItem = null )
  {
    if ( Application.isEditor )
    {
      Debug.Log( "Purchasing package without billing system (Unity editor) " + _currentPackage.Name);
      OnFashionPackagePurchaseSucceed( _currentPackage );
    }
    else
    {
      if ( !_isPurchasing )
      {
      _isPurchasing = true;
      InAppPurchaseController.PurchaseProduct( _currentPackage.StoreProductID );
      }
    }
  }

  /// <summary>
  /// Runs the back callback given to ShowPackageListToPurchase, if one was given.
  /// </summary>
  private void OnPurchasePackBack()
  {
    if ( _onPackagePurchasedBackDelegate != null )
    {
      _onPackagePurchasedBackDelegate();
    }
  }
  
  /// <summary>
  /// Stores the model and callback, then asks for confirmation; the coins are spent later, in
  /// OnPurchaseClothesModel.
  /// </summary>
  public void PurchaseClothes ( ClothesModel clothesModel, OnClothesPurchasedDelegate onClothesPurchasedDelegate )
  {
    _currentClothesModel = clothesModel;
    _onClothesPurchasedDelegate = onClothesPurchasedDelegate;
    string message = "Are you sure you want to buy this Design? It will cost " + clothesModel.PurchaseCost + " coins.";
    Popup.Show( "Confirm Purchase", message, "No", "Yes", null, OnPurchaseClothesModel );
  }
  
  /// <summary>
  /// Spends coins through PurchaseWithCoins, which shows the get-more popup on a shortfall. Only on
  /// success is the model marked as bought, the callback run and the event tracked.
  /// </summary>
  private void OnPurchaseClothesModel ()
  {
    bool purchaseSuccessed = PurchaseWithCoins( _currentClothesModel.PurchaseCost );
    
    if( purchaseSuccessed )
    {
      ClothesModelsManager clothesModelsManager = AppModel.Instance.ClothesModelManager;
      clothesModelsManager.ClothesModelPurchase( _currentClothesModel );
      
      if ( _onClothesPurchasedDelegate != null )
      {
        _onClothesPurchasedDelegate();
      }
      
      // Swrve tracking
      SwrveController swrveController = App.Controller.SwrveController;
      string eventname = "Design." + _currentClothesModel.Name;
      swrveController.Purchase(eventname, "coins", _currentClothesModel.PurchaseCost, 1);
      swrveController.PostEvents(); 
    }
  }
  
  /// <summary>
  /// Returns whether SpendCash succeeded, and shows the coins get-more popup when it did not.
  /// </summary>
  public bool PurchaseWithCoins( int coins )
  {
    PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
    bool purchaseSuccessed = playerProgress.SpendCash( coins );
    
    if ( !purchaseSuccessed )
    {
      string message = "You don't have enought coins, you should get some!";
      ShowGetMorePopup( GetMoreType.Coins, message );
      return false;
    }
    
    return true;
  }
  
  /// <summary>
  /// Spends gift cards and, on success, tracks the spend and buys a request through ClientsManager.
  /// Returns null when the player cannot pay, so callers have to check for null.
  /// </summary>
  public ClientRequest PurchaseRequestWithGiftCards( int giftCards, Client client )
  {
    string message = "You do not have enought Gift\nCards to get this request";
    var purchaseSuccessed = PurchaseWithGiftCards(giftCards, message);
    if (!purchaseSuccessed)
    {
      return null;
    }
    
    // Swrve tracking
    SwrveController swrveController = App.Controller.SwrveController;
    string eventname = "ClientRequest." + client.Name;
    swrveController.Purchase(eventname, "giftCards", giftCards, 1);
    swrveController.PostEvents(); 
    
    ClientRequest request = AppModel.Instance.ClientsManager.PurchaseClientRequest(client);
    return request;
  }
  
  /// <summary>
  /// Checks the gift-card balance without spending. An empty message is replaced by a default text
  /// before the popup is shown.
  /// </summary>
  public bool CanAffordPurchaseWithGiftCards( int giftCards, string message = "" )
  {
    PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
    bool purchaseSuccessed = playerProgress.CanAffordCreditCardPurchase( giftCards );
    
    if ( !purchaseSuccessed )
    {
      if ( message.Equals( string.Empty ) )
      {
        message =  "You don't have enought Gift\nCards, you should get some!";
      }
      ShowGetMorePopup( GetMoreType.GiftCards, message );
      return false;
    }
    
    return true;
  }
  
  /// <summary>
  /// Same flow as CanAffordPurchaseWithGiftCards, but the gift cards are actually spent through
  /// SpendGiftCards.
  /// </summary>
  public bool PurchaseWithGiftCards( int giftCards, string message = "" )
  {
    PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
    bool purchaseSuccessed = playerProgress.SpendGiftCards( giftCards );
    
    if ( !purchaseSuccessed )
    {
      if ( message.Equals( string.Empty ) )
      {
        message =  "You don't have enought Gift\nCards, you should get some!";
      }
      ShowGetMorePopup( GetMoreType.GiftCards, message );
      return false;
    }
    
    return true;
  }
  
  /// <summary>
  /// Values differ from MarketCategory: GetMoreType.Coins is 0 while the coins tab is 1, which is
  /// why ShowMarketList maps them explicitly instead of casting.
  /// </summary>
  public enum GetMoreType
  {
    Coins = 0,
    GiftCards = 1,
    None = 2
  }
  
  /// <summary>
  /// Remembers the type so that choosing the get-more button reopens the market on that tab. For
  /// None, no case matches and the title stays empty.
  /// </summary>
  public void ShowGetMorePopup( GetMoreType type, string message )
  {
    _currentGetMoreType = type;
    string title = string.Empty;
    switch ( type )
    {
    case GetMoreType.Coins:
      {
        title = "Not enough Coins";
        break;
      }
    case GetMoreType.GiftCards:
      {
        title = "No enough Gift Cards";
        break;
      }
    }
    Popup popup = Popup.Show( title, message, "Okay", "Get more!", null, OnGetMoreSelection );
  }
  
  private void OnGetMoreSelection()
  {
    // Uses the MarketController held by App.Controller to open the market on the remembered tab.
    App.Controller.MarketController.ShowMarketList( _currentGetMoreType );
  }
  
  /// <summary>
  /// Unlocks the package and records analytics. The caller's callback runs, and the purchase screen
  /// closes, only when the package is the one last shown by ShowPackageListToPurchase. A store
  /// success for any other package unlocks it without touching the screens. Before going back, the
  /// screen fetched at index 1 is refreshed if it is a market list.
  /// </summary>
  private void OnFashionPackagePurchaseSucceed( Package fashionPackage )
  {
    PackagesManager packagesManager = AppModel.Instance.FashionPackagesManager;
    packagesManager.PurchasePackage( fashionPackage );
    
    {
    SwrveController swrveController = App.Controller.SwrveController;
    string eventname = "premiumPackage";
    swrveController.BuyIn("Google Play Store", eventname, (int)1, fashionPackage.PremiumPrice, "Dollar");
    swrveController.CurrencyGiven(eventname, (double)1);
    string eventnamepurchased = "Package." + fashionPackage.Name;
    swrveController.Purchase(eventnamepurchased, "realMoney", 1, 1);
    swrveController.PostEvents();
    }
    
    if ( _currentPackage == fashionPackage )
    { 
      if ( _onPackagePurchasedDelegate != null )
      {
        _onPackagePurchasedDelegate( fashionPackage );
      }
      ListScreen marketScreen = App.UI.ScreensManager.GetScreenByIndex( 1, true ) as ListScreen;
      
      if ( marketScreen != null && marketScreen.GetListScreenType() == ListScreenType.Market )
      {
        marketScreen.UpdateItemListAfterPurchase();
      }
      
      App.UI.ScreensManager.BackScreen( false );
    }
  }
  
  private void OnGiftCardsPurchaseSucceed( CurrencyPackGiftCards giftCardsPackage )
  {
    // Credits the pack's Amount to the gift-card balance.
    AppModel.Instance.PlayerProgress.AddGiftCards( giftCardsPackage.Amount );
    
    SwrveController swrveController = App.Controller.SwrveController;
    string eventname = "GiftCards.Amount=" + giftCardsPackage.Amount;
    // The cost is converted to a whole number for the quantity argument (for example, 4.99 becomes
    // 5), while the exact cost is passed as the price.
    swrveController.BuyIn("Google Play Store", "realMoney", System.Convert.ToInt32(giftCardsPackage.Cost), giftCardsPackage.Cost, "Dollar");
    swrveController.Purchase(eventname, "realMoney", 1, 1);
    swrveController.PostEvents();
  }
}
