/// <summary>
/// Sale cycle states; Production is 0, so a fresh value reads as Production.
/// </summary>
public enum SaleProcessState
{
    Production,
    ProductionFinished,
    Selling,
    SelectingClothForSale
}
