/// <summary>
/// Lists screen identifiers as string constants, one per screen, each value a single word ending in
/// Screen. Because they are const, the compiler copies each value into the code that uses it, so
/// changing a value needs that code rebuilt. Most field names reappear in ScreenNames, which holds
/// readable titles under the same keys.
/// </summary>
public class ScreenIDs
{
    public const string ALL_TASTES_DISCOVERED_SCREEN = "AllTastesDiscoveredScreen";
    public const string COMUNITY_SCREEN = "CommunityScreen";
    public const string PORTFOLIO_SCREEN = "PortfolioScreen";
    public const string CURRENT_PORTFOLIO_SCREEN = "CurrentPortfolioScreen";
    public const string ARCHIVED_COLLECTIONS_SCREEN = "ArchivedCollectionsScreen";
    public const string BONUS_CHALLANGE_SCREEN = "BonusChallangeScreen";
    public const string REQUEST_RESOLUTION_SCREEN = "RequestResolutionScreen";
    public const string MARKET_SCREEN = "MarketScreen";
    public const string OPTIONS_SCREEN = "OptionsScreen";
    public const string DESIGN_SCREEN = "DesignScreen";
    public const string COLORPICKER_SCREEN = "ColorPickerScreen";
    public const string BOUTIQUE_SCREEN = "BoutiqueScreen";
    public const string MAIN_MENU_SCREEN = "MainMenuScreen";
    public const string STUDIO_SCREEN = "StudioScreen";
    public const string LIST_SCREEN = "ListScreen";
    public const string LIST_MATERIAL_SCREEN = "ListMaterialsScreen";
    public const string CONFIRM_CLOTHES_MODEL_SCREEN = "ConfirmClothesModelScreen";
    public const string PRODUCTION_LEVELS_LIST_SCREEN = "ProductionLevelsListScreen";
    public const string NEXT_GRAND_PRIZE_SCREEN = "NextGrandPrizeScreen";
}
