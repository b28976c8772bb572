/*
 * Tracks one sale of a designed clothes item: its times, production level, state, and rush and
 * pause flags. The item is saved only by its Guid, and Deserialize resolves it against the
 * portfolio and then the archive collections, so both must be loaded first. StartProduction moves
 * the state to Production and notifies Started listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SaleProcessModel
{
	#region c'tor
	public SaleProcessModel()
	{
		isSaleRushed = false;
		state = SaleProcessState.SelectingClothForSale;
	}

	/// <summary>
	/// Only keys present in the data are set, so absent ones keep type defaults rather than the
	/// values the parameterless constructor assigns.
	/// </summary>
	public SaleProcessModel(Dictionary<string, object> data)
	{
		Deserialize(data);
	}
	#endregion
	
	#region Properties
	public double saleStartTime {get;set;}
	public double saleQuitTime {get;private set;}
	public double productionStartTime {get;set;}
	public ProductionLevel productionLevel {get;set;}
	public DesignedClothesItem designedClothesItem {get;set;}
	public SaleProcessState state {get;set;}
	public double rushSaleStartTime {get;set;}
	public bool isSaleRushed {get;set;} // si usó Rush o no
	public bool isPaused {get;set;}
	#endregion
	
	#region Methods
	public Dictionary<string,object> Serialize()
	{
		// Every save stamps the current epoch time, so saleQuitTime records when the model was
		// last serialized.
		saleQuitTime = TimeHelper.epochTime;
		
		Dictionary<string,object> data = new Dictionary<string, object>();
		data.Add("saleStartTime", saleStartTime);
	    data.Add("saleQuitTime", saleQuitTime);
		data.Add("productionStartTime", productionStartTime);
		data.Add("state", (int)state);
		data.Add("rushSaleStartTime", rushSaleStartTime);
		data.Add("isSaleRushed", isSaleRushed);		
		// productionLevel and designedClothesItem must both be set before saving, because a null
		// in either throws here.
		data.Add("productionLevel", productionLevel.Serialize());
		data.Add("designedItemGuid", designedClothesItem.Guid);
		data.Add("isPaused", isPaused);
		
		return data;
	}
	
	public void Deserialize(Dictionary<string,object> data)
	{
		if (data.ContainsKey("saleStartTime"))
		{
			saleStartTime = (double)data["saleStartTime"];
		}
		
		if (data.ContainsKey("saleQuitTime"))
		{
			saleQuitTime = (double)data["saleQuitTime"];
		}
		
		if (data.ContainsKey("productionStartTime"))
		{
			productionStartTime = (double)data["productionStartTime"];
		}
		
		if (data.ContainsKey("state"))
		{
			// state is saved as its int value and must come back as a boxed int for this cast to
			// succeed.
			state = (SaleProcessState)(int)data["state"];
		}
		
		if (data.ContainsKey("rushSaleStartTime"))
		{
			rushSaleStartTime = (double)data["rushSaleStartTime"];
		}
		
		if (data.ContainsKey("isSaleRushed"))
		{
			isSaleRushed = (bool)data["isSaleRushed"];
		}
		
		if (data.ContainsKey("productionLevel"))
		{
			productionLevel = new ProductionLevel((Dictionary<string,object>)data["productionLevel"]);
		}

		if (data.ContainsKey("isPaused"))
		{
			isPaused = (bool)data["isPaused"];
		}
		
		if (data.ContainsKey("designedItemGuid"))
		{
			string designedItemGuid = (string)data["designedItemGuid"];
			DesignedClothesItem item = AppModel.Instance.PortfolioManager.GetItems().FirstOrDefault(x => x.Guid == designedItemGuid);
			if (item == null)
			{
				// The archive is searched one collection at a time, stopping at the first match.
				// If no collection holds the Guid, designedClothesItem ends up null and a warning
				// is logged.
				var collections = AppModel.Instance.ArhiveManager.GetCollections();
				foreach (var collection in collections)
				{
					item = collection.GetItems().FirstOrDefault(x => x.Guid == designedItemGuid);
					if (item != null)
						break;
				}
			}
			designedClothesItem = item;
			if (designedClothesItem == null)
			{
				Debug.LogWarning(designedItemGuid + " not found in Portfolio and Archive.");
			}
		}
	}
	
	public void StartProduction()
	{
		state = SaleProcessState.Production;
		if (Started != null)
			Started(this);
	}
	#endregion

	public event Action<SaleProcessModel> Started;
}
