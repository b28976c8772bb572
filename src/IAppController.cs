/*
 * Exposes the app's shared controllers as read-only properties and drives screen navigation:
 * ShowHierarchyList, ShowLayeredList, ShowConfirmationClothesModelScreen and ShowDesignScreen open
 * screens, and the matching Get methods read back the current screen type and additional item.
 * Serialize and Deserialize save and load state, Deserialize reporting a bool.
 */
using UnityEngine;

public interface IAppController
{
    IDesignWizard DesignWizard { get; }
    MarketController MarketController { get; }
    AdsController AdsController { get; }
    AudioController AudioController { get; }
    ScratchToWinController ScratchToWinController { get; }
    TapjoyController TapjoyController { get; }
    SwrveController SwrveController { get; }
    FlurryController FlurryController { get; }
    W3iController W3iController { get; }
    ClientsController ClientsController { get; }
    TipSystemController TipSystemController { get; }
    OfferWallController OfferWallController { get; }
    /// <summary>
    /// The only property with a setter, so this controller can be replaced through the interface.
    /// </summary>
    MobClixController MobclixController { get; set; }

    HierarchyList currentHierachyList { get; }
    LayeredList currentLayeredList { get; }

    void Serialize();
    bool Deserialize();
    void ShowHierarchyList(HierarchyList list);
    GenericScreen ShowLayeredList(LayeredList list, ListScreenType listType = ListScreenType.None);
    /// <summary>
    /// Defaults to ConfirmClothesScreenType.None, which is 5, not the enum's zero value Portfolio.
    /// </summary>
    void ShowConfirmationClothesModelScreen(ConfirmClothesScreenType type = ConfirmClothesScreenType.None, object additionalItem = null);
    void ShowDesignScreen(DesignScreenType type = DesignScreenType.None);
    ListScreenType GetCurrentListScreenType();
    ConfirmClothesScreenType GetCurrentConfirmClothesScreenType();
    DesignScreenType GetCurrentDesignScreenType();
    object GetAdditionalItem();
    void RateApplication();
    void SendToSupport();
    void GamesByCALVAVEXOpenLink();
}
