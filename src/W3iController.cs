/*
 * Connects the game to an Android offer and advertising SDK. StartSession attaches the SDK handler
 * events, initializes the core with the app name and package from MarketingSettings, requests
 * currency redemption and reports an app run. EndSession detaches the same handlers. Only the
 * balance-transfer callback acts, crediting the player's progress.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class W3iController
{
	public W3iController()
	{
		// Logging is read only inside StartSession, so a change must be made before that call.
		Logging = true;
	}
	
    public bool Logging { get; set; }

	public void StartSession()
	{
		Debug.Log("ADVERTISEMENT-MARKETING W3i StartSession");
		// Calling StartSession again without EndSession would attach each handler a second time.
		W3iHandler_Android.e_showDialog += OnShowDialog;
		W3iHandler_Android.e_didFeaturedOfferLoad += OndidFeaturedOfferLoad;
		W3iHandler_Android.e_balanceExists += OnBalanceExists;
		W3iHandler_Android.e_didTransferBalance += OnDidTransferBalance;
		W3iHandler_Android.e_didPerformAction += OnDidPerformAction;
		
		int publisherId = 0;
		string userId = string.Empty;
		string appName = MarketingSettings.W3iAppName;
		string bundleId = MarketingSettings.W3iAppPackageName;
		
		// Handlers are attached above, before initialization and redeemCurrency, so callbacks from
		// these calls find them in place.
		W3iCore_Android.initialization(publisherId, appName, bundleId, userId, Logging);
		W3iCore_Android.redeemCurrency();
		
		AppWasRun();
	}
	
	public void EndSession()
	{
		W3iHandler_Android.e_showDialog -= OnShowDialog;;
		W3iHandler_Android.e_didFeaturedOfferLoad -= OndidFeaturedOfferLoad;
		W3iHandler_Android.e_balanceExists -= OnBalanceExists;
		W3iHandler_Android.e_didTransferBalance -= OnDidTransferBalance;
		W3iHandler_Android.e_didPerformAction -= OnDidPerformAction;;
	}
	
	public void ShowOfferWall()
	{
		W3iCore_Android.showOfferWall();
	}
	
	public void ShowInterstitial()
	{
		W3iCore_Android.showInterstitial();
	}
	
	public void ShowIFeaturedOffer()
	{
		W3iCore_Android.showFeaturedOffer();
	}
	
	public void AppWasRun()
	{
		int publisherId = 0;
		W3iCore_Android.appWasRun(publisherId);
	}
	
	public void ActionTaken(int actionId)
	{
		W3iCore_Android.actionTaken(actionId);
	}
	
	private void OnShowDialog(bool dialog)
	{
	}

	private void OndidFeaturedOfferLoad(bool load)
	{
	}

	
	private void OnBalanceExists(bool load)
	{
	}
	
	private void OnDidTransferBalance(List<Balance_Android> balanceList)
	{
		Debug.Log( "W3i OnDidTransferBalance");
		foreach( Balance_Android balance in balanceList )
		{
			Debug.Log( "Added currency = " + balance.currencyId + " amount = " + balance.amount);
			// Each entry's amount is added both as gift cards and as W3i credits. A list with
			// amounts 3 and 2 adds 5 to each.
			int giftCardsCount = Convert.ToInt32(balance.amount);
			PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
			playerProgress.AddGiftCards(giftCardsCount);
			playerProgress.AddW3iCredits(giftCardsCount);
		}				
	}
	
	private void OnDidPerformAction(bool click)
	{
	}
}
