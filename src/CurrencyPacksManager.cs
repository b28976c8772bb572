/*
 * Loads gift-card packs and currency conversion packs from a plist resource, and looks them up by
 * product ID or by store product ID. A store ID is the fixed prefix followed by the numeric
 * ProductID, and TryGetProductIdByStoreId reverses that. Gift-card prices are not read from the
 * file; they are set in tiers by amount. Conversion packs turn their gift-card Cost into a coin
 * count.
 */
using System;
using System.Collections.Generic;

public class CurrencyPackBase
{
	public const string StoreIdPrefix = "com.bratevel.storefront.currency.gc._";
	
	public int ProductID { get; set; }
	public bool Hidden { get; set; }
	
	/// <summary>
	/// For example, ProductID 3 gives the prefix followed by "3".
	/// </summary>
	public string StoreProductID { get { return string.Format ("{0}{1}", StoreIdPrefix, ProductID); } }
}

public class CurrencyPackGiftCards : CurrencyPackBase
{
	public int Amount { get; set; }
	public double Cost { get; set; }
	
	public static bool TryGetProductIdByStoreId(string storeId, out int productId)
	{
		productId = 0;
		// Returns false only when the prefix is missing; a suffix that is not an integer makes
		// int.Parse throw instead.
		if (!storeId.StartsWith (StoreIdPrefix))
			return false;
		productId = int.Parse (storeId.Substring (StoreIdPrefix.Length));
		return true;
	}
}

public class CurrencyConversionPack : CurrencyPackBase
{
	public double Bonus { get; set; }
	public int Cost { get; set; }
	
	
	public int GetCoinsCountForGivenGiftCards()
	{
		// Fixed coin amounts for the listed gift-card costs, with any other cost getting 250 coins
		// per gift card. Cost 25 gives 6560, and Cost 7 gives 7 times 250, which is 1750.
		var gcToCoins = new Dictionary<int, int>();
		gcToCoins.Add(5, 1250);
		gcToCoins.Add(10, 2500);
		gcToCoins.Add(25, 6560);
		gcToCoins.Add(75, 22500);
		gcToCoins.Add(200, 300000);
		
		int result = 0;
		if (gcToCoins.TryGetValue(Cost, out result))
		{
			return result;
		}
		return Cost*250;
	}
}

public class CurrencyPacksManager
{
	Dictionary<int, CurrencyPackGiftCards> _currencyPacks = new Dictionary<int, CurrencyPackGiftCards>();
	Dictionary<int, CurrencyConversionPack> _currencyConversionPacks = new Dictionary<int, CurrencyConversionPack>();
	
	/// <summary>
	/// Clears both tables first, so a reload replaces the packs rather than merging them. Every key
	/// is read by direct cast, so a missing one throws. A productID repeated within one list makes
	/// Dictionary.Add throw.
	/// </summary>
	public bool ParseCurrencyPacksFromPlist( string filenameCurrencyPacks )
	{
		_currencyPacks.Clear();
		_currencyConversionPacks.Clear();
		
		Dictionary< string, object > currencyPacksFromFile = (Dictionary< string, object >)PlistCS.Plist.readPlistSource( DiskTools.LoadTextFileFromResources( filenameCurrencyPacks ) );
		
		List< object > currencyPacks = (List< object >)currencyPacksFromFile[ "currencyPacks" ];
		
		foreach(Dictionary<string, object> pack in currencyPacks)
		{
			CurrencyPackGiftCards packGC = new CurrencyPackGiftCards();
			packGC.Amount = (int)pack[ "amount" ];
			packGC.ProductID = (int)pack[ "productID" ];
			packGC.Hidden = (bool)pack[ "hidden" ];
			// The price comes from the amount just read, so the amount must be set before this
			// call.
			SetCostForPackGiftCards(packGC);
			_currencyPacks.Add(packGC.ProductID, packGC);
		}

		List< object > currencyConversionPacks = (List< object >)currencyPacksFromFile[ "currencyConversionPacks" ];
		foreach(Dictionary<string, object> pack in currencyConversionPacks)
		{
			CurrencyConversionPack packCC = new CurrencyConversionPack();
			packCC.Bonus = Convert.ToDouble(pack[ "bonus" ]);
			packCC.Cost = (int)pack[ "cost" ];
			packCC.ProductID = (int)pack[ "productID" ];
			packCC.Hidden = (bool)pack[ "hidden" ];
			_currencyConversionPacks.Add(packCC.ProductID, packCC);
		} 
		
		return true;
	}
	
	public int GetCurrencyPacksCount()
	{
		return _currencyPacks.Count;
	}
	
	public int GetCurrencyConversionPacksCount()
	{
		return _currencyConversionPacks.Count;
	}
	
	public CurrencyPackGiftCards GetCurrencyPackByProductID(int productID)
	{
		CurrencyPackGiftCards tempCurrency;
		if (_currencyPacks.TryGetValue(productID, out tempCurrency))
		{
			return tempCurrency;
		}
		else
		{
			return null;
		}
	}
	
	public CurrencyConversionPack GetCurrencyConversionPackByProductID(int productID)
	{
		CurrencyConversionPack tempCurrency;
		if (_currencyConversionPacks.TryGetValue(productID, out tempCurrency))
		{
			return tempCurrency;
		}
		else
		{
			return null;
		}
	}
		
	public CurrencyPackGiftCards GetCurrencyPackByStoreProductID(string storeProductId)
	{
		int productId;
		if (CurrencyPackGiftCards.TryGetProductIdByStoreId(storeProductId, out productId))
		{
			return GetCurrencyPackByProductID(productId);
		}
		return null;
	}
	
	private void SetCostForPackGiftCards(CurrencyPackGiftCards pack)
	{
		// Tiers by inclusive upper bound: an amount of 10 costs 0.99, 11 to 60 cost 4.99, 61 to 99
		// cost 9.99, 100 to 699 cost 49.99, and 700 or more cost 99.99.
		if (pack.Amount <= 10)
		{
			pack.Cost = 0.99;
		}
		else if (pack.Amount <= 60)
		{
			pack.Cost = 4.99;
		}
		else if (pack.Amount <= 99)
		{
			pack.Cost = 9.99;
		}
		else if (pack.Amount <= 699)
		{
			pack.Cost = 49.99;
		}
		else
		{
			pack.Cost = 99.99;
		}
	}
}
