using System.Collections.Generic;
using UnityEngine;
using System.Collections.ObjectModel;

public class ProductionLevelsManager
{
	private List<ProductionLevel> _productionLevels = new List<ProductionLevel>();
	
    public ProductionLevelsManager()
	{
		
	}
	
	public ReadOnlyCollection<ProductionLevel> GetProductionLevels()
	{
		return _productionLevels.AsReadOnly();
	}

	/// <summary>
	/// Gets the production levels que estan habilitados al nivel indicado del jugador.
	/// </summary>
	/// <returns>The production levels by level.</returns>
	/// <param name="level">Level.</param>
	public ReadOnlyCollection<ProductionLevel> GetActiveProductionLevels(int level)
	{
		List<ProductionLevel> activeProductionLevels = new List<ProductionLevel>();

		foreach(var productionLevel in _productionLevels)
		{
			if(productionLevel.LevelRequired <= level)
			{
				activeProductionLevels.Add(productionLevel);
			}
		}

		return activeProductionLevels.AsReadOnly();
	}
	
	/// <summary>
	/// Gets the production levels by level.
	/// </summary>
	/// <returns>The production levels by level.</returns>
	/// <param name="level">Level.</param>
	public ReadOnlyCollection<ProductionLevel> GetProductionLevelsByLevel(int level)
	{
		var productionLevels = new List<ProductionLevel>();
		
		foreach(var productionLevel in _productionLevels)
		{
			if (productionLevel.LevelRequired == level)
			{
				productionLevels.Add(productionLevel);
			}
		}
		
		return productionLevels.AsReadOnly();
	}
	
	/// <summary>
	/// Parses the production levels from plist.
	/// </summary>
	/// <param name="productionLevelsFromPlist">Production levels from plist.</param>
    public void ParseProductionLevelsFromPlist(List<object> productionLevelsFromPlist)
	{
		foreach(Dictionary<string,object> productionLevelFromPlist in productionLevelsFromPlist)
		{
			ProductionLevel productionLevel = new ProductionLevel();

			productionLevel.LevelRequired = (int)productionLevelFromPlist["levelRequired"];
			productionLevel.ProductionCost = (int)productionLevelFromPlist["productionCost"];
			productionLevel.ProductionTime = (int)productionLevelFromPlist["productionTime"];
			productionLevel.SalesPrice = (int)productionLevelFromPlist["salesPrice"];
			productionLevel.SalesTime = (int)productionLevelFromPlist["salesTime"];
			
			_productionLevels.Add(productionLevel);
		}
	}
}
