/// <summary>
/// List screen kinds; None is 0, matching both default(ListScreenType) and the ShowLayeredList
/// default.
/// </summary>
public enum ListScreenType
{
    None,
    Portfolio,
    Archive,
    PackageList,
    Market,
    PurchasePackage,
    Boutique_PortfolioForSale,
    Design_CatalogueForCreation
}
