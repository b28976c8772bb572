using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One production tier: the player level that unlocks it, plus its cost, time, sale price and sale
/// time.
/// </summary>
public class ProductionLevel
{
	public ProductionLevel()
	{
		
	}
	
	public ProductionLevel(Dictionary<string,object> data)
	{
		Deserialize(data);
	}
	
	/// <summary>
	/// Gets or sets the levelRequired.
	/// </summary>
	/// <value>The levelRequired.</value>
	public int LevelRequired {
		get;
		set;
	}	
	
	/// <summary>
	/// Gets or sets the cost of the production.
	/// </summary>
	/// <value>The cost of the production.</value>
	public int ProductionCost {
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the production time.
	/// </summary>
	/// <value>The production time.</value>
	public int ProductionTime {
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the price of the sales.
	/// </summary>
	/// <value>The price of the sales.</value>
	public int SalesPrice {
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the sales time.
	/// </summary>
	/// <value>The sales time.</value>
	public int SalesTime {
		get;
		set;
	}
	
    public Dictionary<string, object> Serialize()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("LevelRequired", LevelRequired);
		data.Add("ProductionCost", ProductionCost);
		data.Add("ProductionTime", ProductionTime);
		data.Add("SalesPrice", SalesPrice);
		data.Add("SalesTime", SalesTime);

		return data;
	}
	
    /// <summary>
    /// Keys that are missing keep their current values; each value present must be a boxed int or
    /// the cast throws.
    /// </summary>
    public void Deserialize(Dictionary<string,object> data)
	{
		if (data.ContainsKey("LevelRequired")) {
			LevelRequired = (int)data["LevelRequired"];	
		} 
		
		if (data.ContainsKey("ProductionCost")) {
			ProductionCost = (int)data["ProductionCost"];	
		} 
		
		if (data.ContainsKey("ProductionTime")) {
			ProductionTime = (int)data["ProductionTime"];
		} 
		
		if (data.ContainsKey("SalesPrice")) {
			SalesPrice = (int)data["SalesPrice"];
		} 
		
		if (data.ContainsKey("SalesTime")) {
			SalesTime = (int)data["SalesTime"];	
		}
	}
	
	public override string ToString()
	{
		return string.Format("lvlReq {0}, producionCost {1}, productionTime {2}, salesPrice {3}, salesTime {4}", 
			LevelRequired, ProductionCost, ProductionTime, SalesPrice, SalesTime);
	}
	
	/// <summary>
	/// Gets the cost of a rush after the specified remainingSaleTime.
	/// </summary>
	/// <returns>The cost.</returns>
	/// <param name="remainingSaleTime">Remaining sale time.</param>
	public int GetRushCost(double remainingSaleTime)
	{
		GameBalance balance = AppModel.Instance.GameBalance;
		
		int diffBarCount = balance.RushSaleCostValuesByTime.Count;
		
		// Fallback for when no tier matches; an empty list throws here.
		int result = balance.RushSaleCostValuesByTime[diffBarCount - 1].SaleCost;
		
		// Seconds are rounded up to whole minutes: 61 s gives 2 minutes, and with tiers at 2 and 5
		// minutes the cost comes from the 5-minute tier.
		int remainingSaleTimeMinutes = Convert.ToInt32(Math.Ceiling(remainingSaleTime / 60d));
		
		for(int i = 0; i < diffBarCount; i++)
		{
			GameBalance.CostByTime costByTime = balance.RushSaleCostValuesByTime[i];

			if (remainingSaleTimeMinutes < costByTime.SaleTime)
			{
				result = costByTime.SaleCost;
				break;
			}
			if (i == diffBarCount - 1)
			{
				result = costByTime.SaleCost;
				break;
			}
		}
		return result;
	}
}
