/*
 * Lists the production levels for the player's current level as rows in a grid. Start runs the
 * base start, sets the screen identity and builds the list once. Each row is a prefab instance
 * whose named child labels show cost, sale price and sale time. The time is converted to a whole
 * number of seconds, minutes or hours with a matching unit.
 */
using System;
using UnityEngine;

public class ProductionLevelsListScreen : GenericScreen
{
    [SerializeField]
    private DragScrollView _dragList;

    [SerializeField]
    private Grid _grid;

    public ProductionLevelsListScreen()
    {
    }

    #region Unity

    public override void Start()
    {
        base.Start();
        ScreenID = "ProductionLevelsListScreen";
        setScreenName("Production Levels");
        setCleared(true);
        SetShowGoods(false);
        SetShowExp(false);
        CreateProductionLevelsList();
    }

    #endregion

    private void CreateProductionLevelsList()
    {
        var productionLevelsManager = AppModel.Instance.ProductionLevelsManager;
        var productionLevels = productionLevelsManager.GetProductionLevelsByLevel(AppModel.Instance.PlayerProgress.Level);
        Debug.Log(productionLevels.Count);

        for (var i = 0; i < productionLevels.Count; i++)
        {
            var productionLevel = productionLevels[i];
            var itemObj = ((GameObject) Instantiate(ResourceHolder.Instance.ProductionLevelsItemPrefab)).transform;
            itemObj.parent = _dragList.transform;
            itemObj.name = "ProductionLevel_" + i;
            // The second parent assignment replaces the first, so rows end up under the grid.
            itemObj.transform.parent = _grid.transform;

            _grid.AddElement(itemObj.transform);

            // The prefab must contain children with these exact names; Find returns null otherwise
            // and the GetComponent call throws.
            var priceLabel = itemObj.Find("Price_value").GetComponent<exSpriteFont>();
            var profitLabel = itemObj.Find("Profit_value").GetComponent<exSpriteFont>();
            var timeLabel = itemObj.Find("Time_value").GetComponent<exSpriteFont>();
            var timeLabelText = itemObj.Find("Time_text").GetComponent<exSpriteFont>();

            priceLabel.text = productionLevel.ProductionCost.ToString();
            profitLabel.text = productionLevel.SalesPrice.ToString();
            timeLabel.text = GetConvertedSalesTimeValue(productionLevel.SalesTime).ToString();
            timeLabelText.text = GetConvertedSalesTimeType(productionLevel.SalesTime);

            // Disabling the button makes rows display-only.
            itemObj.GetComponent<Button>().enabled = false;
        }
        // Lays out the grid once, after all rows are added.
        _grid.UpdateLayout();
    }

    private int GetConvertedSalesTimeValue(int seconds)
    {
        int d;
        if (seconds < 60)
        {
            d = 1;
        }
        else if (seconds >= 60 && seconds < 3600)
        {
            d = 60;
        }
        else
        {
            d = 3600;
        }
        // Integer division already floors: 90 seconds gives 1 (minutes) and 5400 gives 1 (hours).
        return Mathf.FloorToInt(seconds/d);
    }

    private string GetConvertedSalesTimeType(int seconds)
    {
        string value;
        if (seconds < 60)
        {
            value = "sec";
        }
        else if (seconds >= 60 && seconds < 3600)
        {
            value = "min";
        }
        else if (seconds == 3600)
        {
            value = "hr";
        }
        else
        {
            value = "hrs";
        }
        return value;
    }
}
