/*
 * Keeps the player's experience, level, coins, gift cards and credit counters, saves and restores
 * them as a plist dictionary, and raises events on each change. Level maths reads
 * GameBalance.ExpToLevelUp as the amount needed per level, so AppModel's GameBalance must exist
 * before this object is built. Coin and gift-card methods refresh the main GUI after each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PlayerProgress : IPlistSerializable 
{
	protected int _cash;
	protected float _expProgress;
	protected int _experience;
	protected int _giftCards;
	protected int _level;
	protected int _levelUpdateQueue;
	protected int _sponsorPayCredits;
	protected int _tapjoyCredits;
	protected int _w3iCredits;
	protected bool _makePurchases;
	
	public string _userID = string.Empty;
	private GameBalance balance = AppModel.Instance.GameBalance;
	
	public PlayerProgress()
	{
		_experience = 0;
		_level = 1;
		_cash = 1000;
		_giftCards = 1;
		_makePurchases = false;
	}
	
	public int Experience {
		get {
			return _experience;
		}
	}

	public int Level {
		get {
			return _level;
		}
	}

	public int Cash {
		get {
			return _cash;
		}
	}

	public int GiftCards
	{
		get { return _giftCards; }
	}

	public int TapjoyCredits
	{
		get { return _tapjoyCredits; }
	}

	public int W3iCredits
	{
		get { return _w3iCredits; }
	}

	public int SponsorPayCredits
	{
		get { return _sponsorPayCredits; }
	}

	public bool MakePurchases
	{
		get { return _makePurchases; }
	}

	public float ExpProgress
	{
		get { return _expProgress; }
	}

	public int LevelUpdateQueue
	{
		get
		{
			return _levelUpdateQueue;
		}
	}

	/// <summary>
	/// The progress fraction and the level-up counter are not saved; Deserialize recomputes the
	/// fraction.
	/// </summary>
	public Dictionary<string, object> Serialize() {
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("exp", _experience);
		data.Add("level", _level);
		data.Add("cash", _cash);
		data.Add ("gc", _giftCards);
		data.Add ("purchases", _makePurchases);
		data.Add ("tapjoyCredits", _tapjoyCredits);
		data.Add ("sponsorPayCredits", _sponsorPayCredits);
		data.Add ("w3iCredits", _w3iCredits);
		data.Add ("userID", _userID);
		return data;
	}

	public void StartPurchases()
	{
		_makePurchases = true;
	}
		
	public void Deserialize(Dictionary<string, object> data) 
	{
		// Missing keys keep their current values; a value of another type makes the cast throw.
		if (data.ContainsKey("exp")) _experience = (int)data["exp"];
		if (data.ContainsKey("level")) _level = (int)data["level"];
		if (data.ContainsKey("cash")) _cash = (int)data["cash"];
		if (data.ContainsKey("gc")) _giftCards = (int)data["gc"];
		if (data.ContainsKey("tapjoyCredits")) _tapjoyCredits = (int)data["tapjoyCredits"];
		if (data.ContainsKey("sponsorPayCredits")) _sponsorPayCredits = (int)data["sponsorPayCredits"];
		if (data.ContainsKey("w3iCredits")) _w3iCredits = (int)data["w3iCredits"];
		if (data.ContainsKey("userID")) _userID = (string)data["userID"];
		if (data.ContainsKey("purchases")) _makePurchases = (bool)data["purchases"];
		updateExpirienceProgress();
		// A save without a user ID gets a new one here.
		GetOrGenerateUserID();
	}
	
	public string GetOrGenerateUserID() {
		if (_userID.Equals(string.Empty)) {
			_userID = "BRATEVEL_FashionStarUser_" + Guid.NewGuid().ToString();
		}
		return _userID;
	}

	public bool SpendCash (int cashValue)
	{
		// A request above the balance changes nothing and returns false; the event and the GUI
		// refresh run only on success.
		if (cashValue > _cash)
		{
			return false;
		}

		_cash -= cashValue;

		if (CoinsSpent != null) CoinsSpent.Invoke(cashValue);

		App.UI.MainGuiManager.UpdateGUI ();
		
		return true;
	}
	
	public void AddCash (int cashValue)
	{
		_cash += cashValue;
		if (CoinsEarned != null)
			CoinsEarned.Invoke(cashValue);
        SwrveController swrveController = App.Controller.SwrveController;
        swrveController.CurrencyGiven("coins", cashValue);
		App.UI.MainGuiManager.UpdateGUI ();
	}
	
	public void AddGiftCards (int cardsValue)	
	{
        Debug.Log("gift cards added" + cardsValue);
		_giftCards += cardsValue;
		
		if (GiftCardsEarned != null)
			GiftCardsEarned.Invoke(cardsValue);

        SwrveController swrveController = App.Controller.SwrveController;
        swrveController.CurrencyGiven("giftCards", cardsValue);

		App.UI.MainGuiManager.UpdateGUI ();
	}

	public bool SpendGiftCards (int cardsValue)
	{
		if(cardsValue > _giftCards)
		{
			return false;
		}

		// The event fires before the deduction, so handlers still see the old balance.
		if (GiftCardsSpent != null)
			GiftCardsSpent.Invoke(cardsValue);

		_giftCards -= cardsValue;

		App.UI.MainGuiManager.UpdateGUI ();

		return true;
	}

	public bool ConvertGiftCardsToCoins(int giftCards, int coins)
	{
		// If the cards can't be spent, no coins are added; on success CoinsEarned fires before
		// GiftCardsConvertedToCoins.
		if (!SpendGiftCards(giftCards))
		{
			return false;
		}

		AddCash(coins);
		if (GiftCardsConvertedToCoins != null)
		{
			GiftCardsConvertedToCoins.Invoke();
		}
		return true;
	}

	public bool CanAffordCreditCardPurchase (int cardsValue)
	{
		if (cardsValue > _giftCards)
		{
			return false;
		}

		return true;
	}

	public void SetTapjoyCredits (int TapjoyCredits)
	{
		_tapjoyCredits = TapjoyCredits;
	}

	public void AddW3iCredits (int creditsToAdd)
	{
		// Negative amounts are ignored.
		if (creditsToAdd < 0)
		{
			return;
		}

		_w3iCredits += creditsToAdd;
	}

	public void AddSponsorPayCredits (int creditsToAdd)
	{
		if (creditsToAdd < 0)
		{
			return;
		}

		_sponsorPayCredits += creditsToAdd;
	}
	
	public void AddExperience(int expValue)
	{
		// At the top level or above, experience is ignored: with 5 entries and Level 5 the call
		// returns at once.
		if ((balance.ExpToLevelUp.Length - 1) < Level)	//requires new values
		{
			return;
		}
		
		_experience += expValue;
		
		if (ExperienceEarned != null)
			ExperienceEarned.Invoke(expValue);
		
		// Only one level is gained per call, even if the amount covers more. With amounts 100,
		// 200, 300, Level 1 and 90 experience, adding 20 gives 110, reaching level 2; progress is
		// then (110 - 100) / 200 = 0.05.
		if (GetCurrentLevelExpirience() >= balance.ExpToLevelUp[Level - 1]) //level up!
		{
			_level ++;
			if (onLevelUp != null) onLevelUp();
			// The counter is reset to 0 at the end of this method, so it is nonzero only during
			// the GUI update below.
			_levelUpdateQueue ++;
		}
		
		// On reaching the last level, experience is clamped to the total of the amounts for the
		// levels before it, and progress is set to full.
		if(balance.ExpToLevelUp.Length == Level) //ensure we don't go over the value of max level
		{
			_experience = getMaximumLevelExpirience();
			_expProgress = 1f;
			Popup.ShowWarning("Congratulations!", "You've reached the current highest level in Fashion Star Boutique", "Okay", null, true);
		}
		else
		{
			updateExpirienceProgress();
		}
		App.UI.MainGuiManager.UpdateGUI();
		_levelUpdateQueue = 0;
	}
	
	public int GetExpirienceForLevelUp()
	{
		// Returns 0 at the last level, where there is nothing more to earn.
		if (balance.ExpToLevelUp.Length == Level)
		{
			return 0;
		}
		return balance.ExpToLevelUp[Level-1];
	}
	
	private void updateExpirienceProgress()
	{
		_expProgress = (float)GetCurrentLevelExpirience()/(float)balance.ExpToLevelUp[Level-1];
	}
	
	public int GetCurrentLevelExpirience()
	{
		// Subtracts the amounts of each completed level: with amounts 100 and 200, Level 2 and 150
		// experience, this returns 50.
		int expirience = _experience;
		for(int i = 0; i < Level - 1; i++)
		{
			 expirience -= balance.ExpToLevelUp[i];
		}
		return expirience;
	}
	
	private int getMaximumLevelExpirience()
	{
		int expirience = 0;
		for(int i = 0; i < Level-1; i++)
		{
			expirience += balance.ExpToLevelUp[i];
		}
		return expirience;
	}

	public event Action onLevelUp;
	public event Action  <int>	  ExperienceEarned;
	public event Action  <int>    CoinsEarned;
	public event Action  <int>    CoinsSpent;
	public event Action  <int>    GiftCardsEarned;
	public event Action  <int>    GiftCardsSpent;
	public event Action			  GiftCardsConvertedToCoins;
}
