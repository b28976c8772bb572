/*
 * Tracks whether one clothes rack has been purchased and what sale it is running, and relays that
 * sale's Started event as SaleProcessStarted. The SaleProcess setter moves the handler from the
 * old sale to the new one, so only the current sale's start is forwarded. Unlocked is worked out
 * on each read from the player's level against LevelRequired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClothesRack
{
	SaleProcessModel _saleProcess;
	
	public event Action<SaleProcessModel> SaleProcessStarted;
	
	public SaleProcessModel SaleProcess
	{
		get
		{
			return _saleProcess;
		}
		set
		{
			// Assigning the same sale again returns early, so the handler is not subscribed twice.
			if (_saleProcess == value)
			{
				return;
			}
			
			if (_saleProcess != null)
			{
				_saleProcess.Started -= OnSaleProcessStarted;
			}
			
			if (value != null)
			{
				value.Started += OnSaleProcessStarted;
			}
			
			_saleProcess = value;
		}

	}
	
	public bool Unlocked
	{
		get
		{
			return AppModel.Instance.PlayerProgress.Level >= LevelRequired;
		}
	}
	
	public bool Purchased
	{
		get;
		set;
	}
	
	public int LevelRequired
	{
		get;
		set;
	}
	
	public int PurchaseCost 
	{
		get;
		set;
	}
	
	public Dictionary< string, object > Serialize()
	{
		var data = new Dictionary< string, object >
		{
			{ "purchased", Purchased }
		};
		if (SaleProcess != null)
		{
			data["saleProcess"] = SaleProcess.Serialize();
		}
		return data;
	}
	
	public void Deserialize( Dictionary< string, object > data )
	{
		if ( data.ContainsKey( "purchased" ) )
		{
			Purchased = (bool)data[ "purchased" ];
		}
		if (data.ContainsKey("saleProcess"))
		{
			var process = new SaleProcessModel((Dictionary< string, object >)data["saleProcess"]);
			// A saved sale whose designedClothesItem comes back null is dropped, and SaleProcess
			// is left as it was.
			if (process.designedClothesItem != null)
			{
				SaleProcess = process;
			}
		}
	}
	
	void OnSaleProcessStarted(SaleProcessModel sale)
	{
		if (SaleProcessStarted != null)
		{
			SaleProcessStarted(sale);
		}
	}
}
