/// <summary>
/// Sets the market screen's ID and name, shows goods but hides experience, then runs the base
/// start.
/// </summary>
public class MarketScreen : GenericScreen
{
    public MarketScreen()
    {
    }

    #region Unity

    public override void Start()
    {
        ScreenID = "MarketScreen";
        setScreenName(ScreenNames.MARKET_SCREEN);
        SetShowGoods(true);
        SetShowExp(false);
        base.Start();
    }

    #endregion
}
