/// <summary>
/// Gives a readable title for each screen, under field names that mostly match ScreenIDs. The
/// fields are static readonly rather than const, so their values are read at run time and code
/// using them picks up changes without a rebuild. CURRENT_PORTFOLIO_SCREEN and
/// CONFIRM_PORTFOLIO_MODEL_SCREEN hold the same text. PRODUCTION_LEVELS_LIST_SCREEN from ScreenIDs
/// has no entry here, while CONFIRM_PORTFOLIO_MODEL_SCREEN exists only here.
/// </summary>
public class ScreenNames
{
    public static readonly string COMUNITY_SCREEN = "Community";

    public static readonly string PORTFOLIO_SCREEN = "Portfolio";
    public static readonly string CURRENT_PORTFOLIO_SCREEN = "Current Portfolio";
    public static readonly string ARCHIVED_COLLECTIONS_SCREEN = "Archived Collections";

    public static readonly string BONUS_CHALLANGE_SCREEN = "Bonus Challange";
    public static readonly string REQUEST_RESOLUTION_SCREEN = "Request Resolution";

    public static readonly string ALL_TASTES_DISCOVERED_SCREEN = "All Tastes Discovered";
    public static readonly string MARKET_SCREEN = "Market";
    public static readonly string OPTIONS_SCREEN = "Options";
    public static readonly string DESIGN_SCREEN = "Design";
    public static readonly string COLORPICKER_SCREEN = "Color Picker";
    public static readonly string BOUTIQUE_SCREEN = "Boutique";
    public static readonly string MAIN_MENU_SCREEN = "Main Menu";
    public static readonly string STUDIO_SCREEN = "Studio";
    public static readonly string LIST_SCREEN = "List";
    public static readonly string LIST_MATERIAL_SCREEN = "Materials";
    public static readonly string CONFIRM_CLOTHES_MODEL_SCREEN = "Confirm Model";
    public static readonly string CONFIRM_PORTFOLIO_MODEL_SCREEN = "Current Portfolio";
    public static readonly string NEXT_GRAND_PRIZE_SCREEN = string.Empty;
}
