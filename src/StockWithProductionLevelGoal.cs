/*
 * Goal to stock racks with a production level of a set sales time, kept in seconds as a number
 * string in _secondaryTags. InitFromDictionary snaps that time to an available level, Description
 * renders it, and the handler counts only exact matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class StockWithProductionLevelGoal : Goal {

	public override void InitFromDictionary(Dictionary<string, object> dict, bool random)
	{
		base.InitFromDictionary (dict, random);

		int newTimeAmount = 0;
		int timeAmount = Convert.ToInt32(_secondaryTags);

		List<ProductionLevel> pLevels = new List<ProductionLevel>(AppModel.Instance.ProductionLevelsManager.GetActiveProductionLevels(AppModel.Instance.PlayerProgress.Level));
		// The added default level joins the sort, so its SalesTime also serves as a boundary.
		pLevels.Add(new ProductionLevel());

		List<ProductionLevel> pLevelsSorted = new List<ProductionLevel>(pLevels.OrderBy(prodactionLevel => prodactionLevel.SalesTime));

		// Snaps up to the next sorted time above the value: with sorted times 60, 300 and 900, a
		// value of 200 becomes 300, while 1000 matches no interval and falls to the largest, 900.
		for (int i = 0; i< pLevelsSorted.Count-1; i++)
		{
			if (timeAmount > pLevelsSorted[i].SalesTime && timeAmount <= pLevelsSorted[i+1].SalesTime)
			{
				newTimeAmount = pLevelsSorted[i+1].SalesTime;
				break;
			}
		}
		if (newTimeAmount == 0) {
			newTimeAmount = pLevelsSorted[pLevelsSorted.Count-1].SalesTime;
		}
		Debug.Log("newTimeAmount = " + newTimeAmount);
		_secondaryTags = newTimeAmount.ToString();
	}
	

	public override string Description {
		
		get {

			string desc = string.Empty;
			int displayTimeAmount = Convert.ToInt32(_secondaryTags);
			
			string labelForTime = "second";
			
			// Integer division truncates: 5400 seconds gives 90 minutes, then 1 hour, so the text
			// reads 1-hour.
			if (displayTimeAmount/60 > 0)
			{
				displayTimeAmount /= 60;
				labelForTime = "minute";
				if (displayTimeAmount/60 > 0)
				{
					displayTimeAmount /= 60;
					labelForTime = "hour";
				}
			}

			if (Quantity == 1)
			{
				desc = "Stock a boutique rack with a " + displayTimeAmount + "-" + labelForTime + " production level!";
			}
			else
			{
				desc = "Stock " + Quantity + " of your boutique's racks with " + displayTimeAmount + "-" + labelForTime + " production levels!";
			}
			return desc;		}
	}
	
	public override void Subscribe()
	{
		SaleWizard.OnStockWithProductionLevel += OnStockWithProductionLevelEventHandler;
	}
	
	public override void Unsubscribe()
	{
		SaleWizard.OnStockWithProductionLevel -= OnStockWithProductionLevelEventHandler;
	}

	private void OnStockWithProductionLevelEventHandler (ProductionLevel productionLevel)
	{
		// Only an exact match with the snapped time counts.
		if (productionLevel.SalesTime == Convert.ToInt32(_secondaryTags))
		{
			TestForComplete(1);
		}
	}
	
	~StockWithProductionLevelGoal()
	{
		SaleWizard.OnStockWithProductionLevel -= OnStockWithProductionLevelEventHandler;
	}
	
}
