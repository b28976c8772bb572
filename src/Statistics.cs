/*
 * Collects gameplay, currency, purchase and goal counters for the player. The constructor
 * subscribes to events from the app model's subsystems and from the purchase and ad controllers,
 * and each handler increments one of this class's properties. Some properties are not stored at
 * all and read their value live from the model. Serialize and Deserialize use reflection to copy
 * the public properties marked for plist serialization, and write the production-level array and
 * the two goal maps under their own keys as flat lists. Deserialize replaces stored counters with
 * saved values and merges saved goals into the existing maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/* Class to track stats on:
 * 
 * Virtual currencies
 * -------------
 * Coins
 * Gift cards
 * Gc to coins conversion
 * 
 * Clients
 * -------------
 * GC Clients
 * Commissions
 * Premium commissions
 * 
 * Floors
 * -------------
 * Unlocked floors
 * Unlocked racks
 * 
 * Fashion tools
 * -------------
 * Materials usages
 * Decoration usages
 * Productions
 * 
 * Gameplay
 * -------------
 * Customized names
 * Designs made
 * Designs purchased
 * IAPs (number and product)
 * Sessions
 * Ingame minutes
 */
public class Statistics : IPlistSerializable
{
	/// <summary>
	/// Per-goal record shared by the completed and skipped maps. CompleteCount counts occurrences,
	/// either completions or skips, and term keeps the goal's term so the string lists can filter
	/// by it.
	/// </summary>
	public struct GoalParam
	{
		public int CompleteCount;
		public GoalTerm term;
	}

	private AppModel                _model;
	/// <summary>
	/// Filled only by the sale handler and by Deserialize. A sale with any other sales time
	/// increments no slot.
	/// </summary>
	private int[]                   _productionLevels = new int[5]; // corresponding to the sales time line: {180, 900, 3600, 14400, 28800}
	/// <summary>
	/// Keyed by goal Uid. Created in the constructor and filled by OnGoalComplete and by
	/// Deserialize.
	/// </summary>
	private Dictionary<int, GoalParam>  _goalsCompleted;//TermGoal [id:(completeCount), term]
	private Dictionary<int, GoalParam>  _goalsSkipped;//TermGoal [id:(completeCount), term]

	public Statistics(AppModel model)
	{
		TotalIAPs = 0;
		TotalPremiumPacksPurchased = 0;
		TotalGCPacksPurchased = 0;
		PackagesPurchasedIDs = string.Empty;

		_model = model;

		#region Virtual currencies
		// Each handler adds to a running total. The live balance is read separately from the
		// model, so these totals keep growing even while coins are being spent.
		_model.PlayerProgress.CoinsEarned += (int amount) => { CoinsEarned += amount; };
		_model.PlayerProgress.CoinsSpent += (int amount) => { CoinsSpent += amount; };
		_model.PlayerProgress.GiftCardsEarned += (int amount) => { GiftCardsEarned += amount; };
		_model.PlayerProgress.GiftCardsSpent += (int amount) => { GiftCardsSpent += amount; };
		_model.PlayerProgress.GiftCardsConvertedToCoins += () => { ++TotalGCtoCoinsConversionsDone; };
		#endregion
		
		#region Clients
		_model.ClientsManager.OnMeetClientForGC += () => { ++TotalClientsUnlockedWithGC; };
		_model.ClientsManager.OnRequestPurchased += () => { ++TotalClientRequestsPurchased; };
		_model.ClientRequestSystem.onClientRequestCompleted += (ClientRequest cr) => { ++TotalClientRequestsCompleted; };
		_model.ClientRequestSystem.onPremiumClientRequestCompleted += () => { ++TotalPremiumCommissionsCompleted; };
		#endregion

		#region fashion tools
		ChartBoostAndroidManager.didClickInterstitialEvent += () => { ++TotalChartboostAdsClicked; };
		// Every started sale raises the total, but only the five listed sales times land in a
		// slot, so the slots can sum to less than TotalProductionsStarted. Example: a 900-second
		// sale increments _productionLevels[1].
		_model.Boutique.SaleProcessStarted += (SaleProcessModel sale) => 
		{
			++TotalProductionsStarted; 
			
			// count sales by production level
			switch(sale.productionLevel.SalesTime)
			{
				case 180: 	_productionLevels[0]++; break;
				case 900: 	_productionLevels[1]++; break;
				case 3600: 	_productionLevels[2]++; break;
				case 14400: 	_productionLevels[3]++; break;
				case 28800: 	_productionLevels[4]++; break;
				default: Debug.LogError("Unsupported sales time: " + sale.productionLevel.SalesTime); break;
			}
		};
		#endregion

		#region gameplay
		// Each new design adds its decoration and material counts. The single-use totals count
		// only items whose PurchaseCost is above zero. A design name that differs from its model's
		// name counts as customized.
		_model.PortfolioManager.OnDesignCreated += (DesignedClothesItem design, ClientRequest r) =>
		{
			++TotalDesignsMade;
			TotalDecorationsUsed += design.DecorationsUsed.Count;
			TotalMaterialsUsed += design.MaterialsUsed.Count;
			TotalSingleUseMaterialsUsed += design.MaterialsUsed.Where((Fashion.ClothesMaterial m) => m.PurchaseCost > 0).Count();
			TotalSingleUseDecorationsUsed += design.DecorationsUsed.Where((Fashion.ClothesDecoration d) => d.PurchaseCost > 0).Count();
			if(design.Name != design.Model.Name)
				++TotalNamesCustomized;
		};

		_model.ClothesModelManager.OnClothesModelPurchased += (Fashion.ClothesModel m) => { ++TotalDesignsPurchased; };
		
		InAppPurchaseController.PurchaseSucceeded += OnPurchaseSucceeded;


		// The goal maps have no initializer, so they are created here before the goal events can
		// fill them.
		if(_goalsCompleted == null)
			_goalsCompleted = new Dictionary<int, GoalParam>();
		if(_goalsSkipped == null)
			_goalsSkipped = new Dictionary<int, GoalParam>();
		GoalsManager goalsManager = _model.GoalsManager;
		goalsManager.GoalCompleted += OnGoalComplete;
		goalsManager.GoalSkipped += OnGoalSkipped;
		#endregion
	}
	
	#region Virtual currencies
	public int PlayerLevel { get { return _model.PlayerProgress.Level; } }
	public int CoinsCurrentAmount { get { return _model.PlayerProgress.Cash; } }
	[PlistSerializable]
		public int CoinsEarned { get; private set; }
	[PlistSerializable]
		public int CoinsSpent { get; private set; }
	public int GiftCardsCurrentAmount { get { return _model.PlayerProgress.GiftCards; } }
	[PlistSerializable]
		public int GiftCardsEarned { get; private set; }
	[PlistSerializable]
		public int GiftCardsSpent { get; private set; }
	[PlistSerializable]
	public string PackagesPurchasedIDs { get; private set; }
	[PlistSerializable]
	public string PackagesPurchasedTime { get; private set; }
	#endregion
	#region Clients
	[PlistSerializable]
		public int TotalClientsUnlockedWithGC { get; private set; }
	[PlistSerializable]
		public int TotalClientRequestsPurchased { get; private set; }
	[PlistSerializable]
		public int TotalClientRequestsCompleted { get; private set; }
	#endregion
	#region Floors
	public int TotalClothesRacks { get { return _model.Boutique.GetClothesRacksAvailable() - 1; } } // Note: remove one for the current one
	public int TotalFloors { get { return _model.Boutique.boutiqueFloors.Where((BoutiqueFloor f) => f.Purchased).Count() - 1; } } // Note: remove one for the street floor
	#endregion
	#region FashionTools
	[PlistSerializable]
		public int TotalDecorationsUsed { get; private set; }
	[PlistSerializable]
		public int TotalDesignsMade { get; private set; }
	[PlistSerializable]
		public int TotalDesignsPurchased { get; private set; }
	[PlistSerializable]
		public int TotalGCPacksPurchased { get; private set; }
	[PlistSerializable]
		public int TotalGCtoCoinsConversionsDone { get; private set; }
	[PlistSerializable]
		public int TotalIAPs { get; private set; }
	/// <summary>
	/// Truncates to the lower whole minute, so 12.7 minutes reports 12.
	/// </summary>
	public int TotalIngameMinutes { get { return (int)Math.Floor(_model.IngameTime.TotalMinutes); } }
	[PlistSerializable]
		public int TotalMaterialsUsed { get; private set; }
	[PlistSerializable]
		public int TotalNamesCustomized { get; private set; }
	[PlistSerializable]
		public int TotalPremiumPacksPurchased { get; private set; }
	[PlistSerializable]
		public int TotalPremiumCommissionsCompleted { get; private set; }
	[PlistSerializable]
		public int TotalProductionsStarted { get; private set; }
	/// <summary>
	/// Joins the five slots with semicolons in slot order, so {2,0,1,0,0} gives "2;0;1;0;0". This
	/// is only a view of the array; Serialize stores the array separately as a list.
	/// </summary>
	public string TotalProductionsStartedByLength 
	{ 
		get
		{
			string result = string.Empty;
			// The last slot is appended outside the loop so that no trailing separator is written.
			for(int i = 0; i < _productionLevels.Length-1; i++)
			{
				result += _productionLevels[i] + ";";
			}
			result += _productionLevels[_productionLevels.Length-1];
			return result;
		}
	}
	public int TotalSessions { get { return _model.SessionsCount; } }
	[PlistSerializable]
		public int TotalSingleUseDecorationsUsed { get; private set; }
	[PlistSerializable]
		public int TotalSingleUseMaterialsUsed { get; private set; }
	public int TotalTapjoyCredits { get { return _model.PlayerProgress.TapjoyCredits; } }
	public int TotalSponsorPayCredits { get { return _model.PlayerProgress.SponsorPayCredits; } }
	public int TotalW3iCredits { get { return _model.PlayerProgress.W3iCredits; } }
	#endregion Gameplay

	#region extra stat
	public int TotalFacebookCommissionsCompleted { get; private set; }
	public int TotalShareOnFB { get; private set; }
	public int TotalVungleViewed { get; private set; }
	public int TotalOutfitsCreated { get; private set; }
	#endregion

	public int Version { get { return _model.AppVersion; } } // App Version (ej: 100)

	#region IAP
	[PlistSerializable]
	public int FirstIAPDaysSinceLaunch{ get; private set; } // days since first app launch
	#endregion

	#region Chartboost
	[PlistSerializable]
		public int  TotalChartboostAdsClicked { get; private set; }
	#endregion

	#region Goals
	/// <summary>
	/// Each Count/Index pair filters one map by one term. Both helpers walk the same dictionary in
	/// the same way, so the nth count belongs to the nth goal id.
	/// </summary>
	public string GoalsCompletedLongCountList { get { return GetCompletedGoalsCountList( _goalsCompleted, GoalTerm.LongTerm); } }
	public string GoalsCompletedLongIndexList { get { return GetCompletedGoalsIndexList( _goalsCompleted, GoalTerm.LongTerm); } }
	public string GoalsCompletedMediumCountList { get { return GetCompletedGoalsCountList( _goalsCompleted, GoalTerm.MediumTerm); } }
	public string GoalsCompletedMediumIndexList { get { return GetCompletedGoalsIndexList(_goalsCompleted, GoalTerm.MediumTerm); } }
	public string GoalsCompletedShortCountList { get { return GetCompletedGoalsCountList( _goalsCompleted, GoalTerm.ShortTerm); } }
	public string GoalsCompletedShortIndexList { get { return GetCompletedGoalsIndexList(_goalsCompleted, GoalTerm.ShortTerm); } }
	
	public string GoalsSkippedLongCountList { get { return GetCompletedGoalsCountList( _goalsSkipped, GoalTerm.LongTerm); } }
	public string GoalsSkippedLongIndexList { get { return GetCompletedGoalsIndexList( _goalsSkipped, GoalTerm.LongTerm); } }
	public string GoalsSkippedMediumCountList { get { return GetCompletedGoalsCountList( _goalsSkipped, GoalTerm.MediumTerm); } }
	public string GoalsSkippedMediumIndexList { get { return GetCompletedGoalsIndexList(_goalsSkipped, GoalTerm.MediumTerm); } }
	public string GoalsSkippedShortCountList { get { return GetCompletedGoalsCountList( _goalsSkipped, GoalTerm.ShortTerm); } }
	public string GoalsSkippedShortIndexList { get { return GetCompletedGoalsIndexList(_goalsSkipped, GoalTerm.ShortTerm); } }

	/// <summary>
	/// Builds a semicolon list of CompleteCount values for entries of the given term, adding the
	/// separator only after the first item, and returns an empty string when none match. Example:
	/// {5:(2,Long), 9:(1,Long), 4:(3,Short)} with LongTerm gives "2;1".
	/// </summary>
	private string GetCompletedGoalsCountList(Dictionary<int, GoalParam> goals, GoalTerm goalterm)
	{
		string result = string.Empty;
		//Iterate goals
		foreach(var kvp in goals)
		{
			GoalParam param = kvp.Value;
			if(param.term == goalterm)
			{
				if(!result.Equals(string.Empty))
					result += ";";
				result += param.CompleteCount;
			}
		}
		return result;
	}
	/// <summary>
	/// Same walk as the count list, but emits the goal ids, so the example above gives "5;9".
	/// </summary>
	private string GetCompletedGoalsIndexList(Dictionary<int, GoalParam> goals, GoalTerm goalterm)
	{
		string result = string.Empty;
		//Iterate goals
		foreach(var kvp in goals)
		{
			GoalParam param = kvp.Value;
			if(param.term == goalterm)
			{
				if(!result.Equals(string.Empty))
					result += ";";
				result += kvp.Key;
			}
		}
		return result;
	}
	/// <summary>
	/// Reads the previous count for the goal's Uid, if there is one, and stores a fresh struct with
	/// that count plus one. The struct is a value type, so it must be written back into the map.
	/// The term is taken from the latest event and replaces the stored one.
	/// </summary>
	public void OnGoalComplete(Goal goal)
	{
		GoalParam data = new GoalParam();
		data.CompleteCount = 0;
		data.term = goal.Term;
		if(_goalsCompleted.ContainsKey(goal.Uid))
			data.CompleteCount = _goalsCompleted[goal.Uid].CompleteCount;
		++data.CompleteCount;
		_goalsCompleted[goal.Uid] = data;
	}
	/// <summary>
	/// Mirror of OnGoalComplete for the skipped map; here CompleteCount counts skips.
	/// </summary>
	public void OnGoalSkipped(Goal goal)
	{
		GoalParam data = new GoalParam();
		data.CompleteCount = 0;
		data.term = goal.Term;
		if(_goalsSkipped.ContainsKey(goal.Uid))
			data.CompleteCount = _goalsSkipped[goal.Uid].CompleteCount;
		++data.CompleteCount;
		_goalsSkipped[goal.Uid] = data;
	}
	#endregion
	/// <summary>
	/// Counts every successful store purchase, then classifies the product id. It tries the
	/// gift-card pack lookup first and the fashion package lookup second. An id found by neither is
	/// counted only in TotalIAPs.
	/// </summary>
	private void OnPurchaseSucceeded(string storeProductId)
	{
		// Only the first purchase records the day offset. The cast drops the fraction, so 2.9 days
		// since first launch stores 2.
		if(TotalIAPs <= 0)
		{
			FirstIAPDaysSinceLaunch = (int)(DateTime.UtcNow - AppModel.Instance.FirstLaunchTime).TotalDays;
		}
		++TotalIAPs;
		Debug.Log("OnPurchaseSucceeded - TotalIAPs: " + TotalIAPs);

		CurrencyPackGiftCards gcPack = _model.CurrencyPacksManager.GetCurrencyPackByStoreProductID(storeProductId);
		Fashion.Package fPack= _model.FashionPackagesManager.GetPackagetByStoreProductId(storeProductId);

		if(gcPack != null)
		{
			++TotalGCPacksPurchased;
			Debug.Log("OnPurchaseSucceeded - TotalGCPacksPurchased: " + TotalGCPacksPurchased.ToString());
			// Gift-card pack ids get a "g" prefix so they can be told apart from package ids in
			// the same list. For example, gift pack 3 followed by package 7 gives "g3;7".
			if(string.IsNullOrEmpty(PackagesPurchasedIDs))
			{
				PackagesPurchasedIDs = "g" + gcPack.ProductID.ToString ();
			}
			else
			{
				PackagesPurchasedIDs += ";" + "g" + gcPack.ProductID.ToString();
			}
		}
		else
		if(fPack != null)
		{
			if(string.IsNullOrEmpty(PackagesPurchasedIDs))
			{
				PackagesPurchasedIDs = fPack.ProductID.ToString ();
			}
			else
			{
				PackagesPurchasedIDs += ";" + fPack.ProductID.ToString();
			}

			++TotalPremiumPacksPurchased;
			Debug.Log("OnPurchaseSucceeded - TotalPremiumPacksPurchased: " + TotalPremiumPacksPurchased.ToString());
		}
		else
		{
			Debug.Log("OnPurchaseSucceeded: WTF is this? - " + storeProductId);
		}

		Debug.Log("OnPurchaseSucceeded - PackagesPurchasedIDs: " + PackagesPurchasedIDs);
	}

	#region IPlistSerializable implementation
	/// <summary>
	/// Copies every public property that carries the plist attribute, under the key the attribute
	/// supplies, and skips null values. It then adds the production array and the goal maps, which
	/// are not properties.
	/// </summary>
	public Dictionary<string, object> Serialize()
	{
		Dictionary<string, object> result = new Dictionary<string, object>();
		PropertyInfo[] propertyInfos = this.GetType().GetProperties();
		foreach(PropertyInfo propertyInfo in propertyInfos)
		{
			PlistSerializableAttribute attribute = Attribute.GetCustomAttribute(propertyInfo, typeof(PlistSerializableAttribute)) as PlistSerializableAttribute;
			if(attribute == null)
				continue;
			string key = attribute.GetSerializationKey(propertyInfo);
			object value = propertyInfo.GetValue(this, null);
			if(value != null)
			{
				result[key] = value;
			}
		}
		List<object> tempList = new List<object>(_productionLevels.Length);
		for(int i = 0; i < _productionLevels.Length; i++)
		{
			tempList.Add(_productionLevels[i]);
		}
		result["TotalProductionsStartedByLength"] = tempList;

		// Each goal is flattened into three entries: id, count, and term as an int. A map with two
		// goals therefore becomes a six-item list. The key is left out when the map is empty.
		if(_goalsCompleted.Count > 0)
		{
			List<object> tempList1 = new List<object>();
			foreach(var kvp in _goalsCompleted)
			{
				tempList1.Add(kvp.Key);
				tempList1.Add(kvp.Value.CompleteCount);
				tempList1.Add((int)kvp.Value.term);
			}
			result["GoalsCompleted"] = tempList1;
		}
		if(_goalsSkipped.Count > 0)
		{
			List<object> tempList1 = new List<object>();
			foreach(var kvp in _goalsSkipped)
			{
				tempList1.Add(kvp.Key);
				tempList1.Add(kvp.Value.CompleteCount);
				tempList1.Add((int)kvp.Value.term);
			}
			result["GoalsSkipped"] = tempList1;
		}
		return result;
	}
	
	/// <summary>
	/// Restores the production slots first, then the attributed properties by reflection, then the
	/// goal triples.
	/// </summary>
	public void Deserialize(Dictionary<string, object> data)
	{
		if(data.ContainsKey("TotalProductionsStartedByLength"))
		{
			List<object> tempList = (List<object>)data["TotalProductionsStartedByLength"]; 
			for(int i = 0; i < _productionLevels.Length; i++)
			{
				// Reads one entry per slot, so the saved list must hold at least five ints.
				_productionLevels[i] = (int)tempList[i];
			}
		}

		PropertyInfo[] propertyInfos = this.GetType().GetProperties();
		foreach(PropertyInfo propertyInfo in propertyInfos)
		{
			PlistSerializableAttribute attribute = Attribute.GetCustomAttribute(propertyInfo, typeof(PlistSerializableAttribute)) as PlistSerializableAttribute;
			if(attribute == null)
				continue;
			string key = attribute.GetSerializationKey(propertyInfo);
			object value;
			if(data.TryGetValue(key, out value))
			{
				try
				{
					// A value whose type does not fit the property throws here. The error is
					// logged and that property keeps its current value, so one bad entry does not
					// stop the others from loading.
					propertyInfo.SetValue(this, value, null);
				}
				catch(Exception e)
				{
					Debug.LogError(e.Message);
				}
			}
		}

		#region saving goals
		// Reads the list three items at a time, in the order Serialize wrote them. Entries are
		// assigned into the existing map, so goals already recorded this session stay unless a
		// saved goal has the same id.
		if(data.ContainsKey("GoalsCompleted"))
		{
			List<object> tempList = (List<object>)data["GoalsCompleted"];
			int index = 0;
			while(index < tempList.Count)
			{
				int id = (int)tempList[index++];
				GoalParam param = new GoalParam();
				param.CompleteCount = (int)tempList[index++];
				param.term = (GoalTerm)(int)tempList[index++];
				_goalsCompleted[id] = param;
			}
		}
		if(data.ContainsKey("GoalsSkipped"))
		{
			List<object> tempList = (List<object>)data["GoalsSkipped"];
			int index = 0;
			while(index < tempList.Count)
			{
				int id = (int)tempList[index++];
				GoalParam param = new GoalParam();
				param.CompleteCount = (int)tempList[index++];
				param.term = (GoalTerm)(int)tempList[index++];
				_goalsSkipped[id] = param;
			}
		}
		#endregion
	}
	#endregion
}
