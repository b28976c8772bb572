/*
 * Shows Chartboost interstitials at named locations and logs SDK callbacks. Location calls go
 * through ShowChartboostADS, which suppresses ads for paying players except at the announcement
 * location. StockRack and DesignComplete show ads on a random 25% roll. Init must run first so the
 * listeners and SDK are set up.
 */
using System;

using UnityEngine;

public class AdsController
{
	private const string CHARTBOOST_RACKS_FULL = "RacksFull";
	private const string CHARTBOOST_STOCK_RACK = "StockRack";
	private const string CHARTBOOST_DESIGN_COMPLETE = "DesignComplete";
	private const string CHARTBOOST_ANNOUNCEMENT = "Announcement";
	private const string CHARTBOOST_STARTUP = "Startup";
	
	private const float CHARTBOOST_STOCK_RACK_CHANCE = 0.25f;
	private const float CHARTBOOST_DESIGN_COMPLETE_CHANCE = 0.25f;

	private const string _chartboostAppId = "YOUR_CHARTBOOST_APP_ID";
	private const string _chartboostAppSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";

	/// <summary>
	/// Raised only from the interstitial-click callback, so subscribers learn when the player
	/// tapped an ad.
	/// </summary>
	public event Action OnDidClickInterstitialEvent;


	/// <summary>
	/// Each call adds another subscription, so calling Init twice would log each callback twice.
	/// </summary>
	private void addEventListeners()
	{
		ChartBoostAndroidManager.didFinishInterstitialEvent += didFinishInterstitialEvent;
		ChartBoostAndroidManager.didFinishMoreAppsEvent += didFinishMoreAppsEvent;
		ChartBoostAndroidManager.didFailToLoadMoreAppsEvent += didFailToLoadMoreAppsEvent;
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent += didFailToLoadInterstitialEvent;
		ChartBoostAndroidManager.didClickInterstitialEvent += didClickInterstitialEvent;
	}

	public void Init()
	{
		Debug.Log("ADVERTISEMENT-MARKETING ChartBoost Init");

		addEventListeners();

		ChartBoostAndroid.init(_chartboostAppId, _chartboostAppSignature);
	}

	public void ShowChartboostADS(string location)
	{
		// Players who have made purchases see only the announcement location.
		if (location != CHARTBOOST_ANNOUNCEMENT && AppModel.Instance.PlayerProgress.MakePurchases)
		{
			return;
		}

		Debug.Log("Chartboost ADS activated on " + location);
		ChartBoostAndroid.showInterstitial(location);
	}

	public void StartupApplication()
	{
		ShowChartboostADS(CHARTBOOST_STARTUP);
		// Startup is requested before Announcement. For a paying player, only Announcement gets
		// through.
		ShowChartboostADS(CHARTBOOST_ANNOUNCEMENT);
	}

	/// <summary>
	/// The random ad and the racks-full ad are independent, so one call can request both.
	/// </summary>
	public void StockRack()
	{
		if (CheckChance(CHARTBOOST_STOCK_RACK_CHANCE))
		{
			ShowChartboostADS(CHARTBOOST_STOCK_RACK);
		}

		// Counts racks with a sale in progress. If every rack is busy, the racks-full ad is
		// requested. With zero racks, 0 equals 0 and it is also requested.
		int doneRackCounter = 0;
		foreach (var rack in AppModel.Instance.Boutique.currentFloor.clothesRacks)
		{
			if (rack.SaleProcess != null)
			{
				doneRackCounter++;
			}
		}

		if (doneRackCounter == AppModel.Instance.Boutique.currentFloor.clothesRacks.Count)
		{
			ShowChartboostADS(CHARTBOOST_RACKS_FULL);
		}
	}

	public void DesignComplete()
	{
		if (CheckChance(CHARTBOOST_DESIGN_COMPLETE_CHANCE))
		{
			ShowChartboostADS(CHARTBOOST_DESIGN_COMPLETE);
		}
	}

	/// <summary>
	/// Random.value lies in [0, 1], so a chance of 0.25 passes about one time in four, 0 passes
	/// almost never, and 1 always passes.
	/// </summary>
	private bool CheckChance(float chance)
	{
		if (UnityEngine.Random.value <= chance)
		{
			return true;
		}

		return false;
	}

	void didFinishInterstitialEvent(string param)
	{
		Debug.Log("didFinishInterstitialEvent: " + param);
	}

	void didFinishMoreAppsEvent(string param)
	{
		Debug.Log("didFinishMoreAppsEvent: " + param);
	}

	void didFailToLoadMoreAppsEvent()
	{
		Debug.Log("didFailToLoadMoreAppsEvent");
	}

	void didFailToLoadInterstitialEvent()
	{
		Debug.Log("didFailToLoadInterstitialEvent");
	}

	void didClickInterstitialEvent()
	{
		Debug.Log("didClickInterstitialEvent");
		if (OnDidClickInterstitialEvent != null)
		{
			OnDidClickInterstitialEvent();
		}
	}
}
