/*
 * Central controller behind App.Controller. It owns the sub-controllers, built once in the
 * constructor, and exposes them through read-only properties. Screen-opening methods store
 * parameters (screen type, list, extra item) before creating the screen, so the new screen can
 * read them back through the getters. It also saves and restores Tapjoy controller state to a
 * plist file across pause and resume, and reacts to level-ups.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using PlistCS;


public class AppController : IAppController
{
	/// <summary>
	/// These fields hold the arguments of the last Show* call until the next one replaces them.
	/// </summary>
	private ConfirmClothesScreenType _currentConfirmClothesScreenType;
	private object _additionalItem;

	private ScratchToWinController _scratchToWinController;
	private DesignScreenType _currentDesignScreenType;
	private ListScreenType _listScreenType;

	private MarketController _marketController;
	private AdsController _adsController;
	private AudioController _audioController;
	private TapjoyController _tapjoyController;
	private SwrveController _swrveController;
	private FlurryController _flurryController;
	private W3iController _w3iController;
	private ClientsController _clientsController;
	private TipSystemController _tipSystemController;

	public IDesignWizard DesignWizard { get; private set; }

	public ScratchToWinController ScratchToWinController
	{
		get
		{
			return _scratchToWinController;
		}
	}

	public MarketController MarketController
	{
		get
		{
			return _marketController;
		}
	}

	public AudioController AudioController
	{
		get
		{
			return _audioController;
		}
	}

	public AdsController AdsController
	{
		get
		{
			return _adsController;
		}
	}

	public TapjoyController TapjoyController
	{
		get
		{
			return _tapjoyController;
		}
	}

	public SwrveController SwrveController
	{
		get
		{
			return _swrveController;
		}
	}

	public FlurryController FlurryController
	{
		get
		{
			return _flurryController;
		}
	}

	public W3iController W3iController
	{
		get
		{
			return _w3iController;
		}
	}

	public TipSystemController TipSystemController
	{
		get
		{
			return _tipSystemController;
		}
	}

	public ClientsController ClientsController
	{
		get
		{
			return _clientsController;
		}
	}

	/// <summary>
	/// Unlike the other controllers, this is passed in from the scene rather than created here.
	/// </summary>
	public OfferWallController OfferWallController { get; private set; }
	/// <summary>
	/// Set from App.Awake after UI exists, so it stays null until then.
	/// </summary>
	public MobClixController MobclixController { get; set; }

	#region IAppController Members

	public HierarchyList currentHierachyList { get; set; }
	public LayeredList currentLayeredList { get; set; }

	public AppController(ScratchToWinController scratchToWinController, OfferWallController offerWallController)
	{
		_scratchToWinController = scratchToWinController;
		OfferWallController = offerWallController;

		DesignWizard = new DesignWizard();

		_marketController = new MarketController();
		_adsController = new AdsController();
		_audioController = new AudioController();
		_tapjoyController = new TapjoyController();
		_swrveController = new SwrveController();
		_flurryController = new FlurryController();
		_w3iController = new W3iController();
		_clientsController = new ClientsController();
		_tipSystemController = new TipSystemController();

		// Subscribes for the controller's lifetime; nothing here unsubscribes.
		AppModel.Instance.PlayerProgress.onLevelUp += OnLevelUp;
	}

	/// <summary>
	/// Only Tapjoy state is saved, under the "TapJoy" key. Write errors are logged and rethrown to
	/// the caller.
	/// </summary>
	public void Serialize()
	{
		var data = new Dictionary<string, object>
		{
			{ "TapJoy", _tapjoyController.Serialize() },
		};

		try
		{
			Plist.writeXml(data, DiskTools.AppStatePath);

		}
		catch (Exception e)
		{
			Debug.LogError("AppController: Application serialization error: " + e);
			throw;
		}
	}

	/// <summary>
	/// Returns true only if a state file existed. After a successful read, the file is deleted, so
	/// a state is restored at most once. If reading throws, the exception propagates before the
	/// delete and the file stays.
	/// </summary>
	public bool Deserialize()
	{
		if (File.Exists(DiskTools.AppStatePath))
		{
			try
			{
				var dict = (Dictionary<string, object>)Plist.readPlist(DiskTools.AppStatePath);
				DeserializeController(dict, "TapJoy", _tapjoyController);
				
			}
			catch (Exception e)
			{
				Debug.LogError("AppController: Application deserialization error: " + e);
				throw;
			}

			File.Delete(DiskTools.AppStatePath);

			return true;
		}
		return false;
	}

	/// <summary>
	/// A missing key is skipped silently. A present value must be a Dictionary&lt;string,
	/// object&gt;, or the cast throws.
	/// </summary>
	void DeserializeController(Dictionary<string, object> plistData, string key, IPlistSerializable serializable)
	{
		object state;
		if (plistData.TryGetValue(key, out state))
		{
			serializable.Deserialize((Dictionary<string, object>)state);
		}
	}

	public void ShowHierarchyList(HierarchyList list)
	{
		currentHierachyList = list;
		App.UI.ScreensManager.CreateScreen("ListMaterialsScreen");
	}

	/// <summary>
	/// The list and type are stored before the screen is created, so the screen can read them as
	/// soon as it is built.
	/// </summary>
	public GenericScreen ShowLayeredList(LayeredList list, ListScreenType listScreenType = ListScreenType.None)
	{
		currentLayeredList = list;
		_listScreenType = listScreenType;
		return App.UI.ScreensManager.CreateScreen("ListScreen");
	}

	public void ShowConfirmationClothesModelScreen(ConfirmClothesScreenType type = ConfirmClothesScreenType.None, object additionalItem = null)
	{
		_currentConfirmClothesScreenType = type;
		_additionalItem = additionalItem;
		App.UI.ScreensManager.CreateScreen("ConfirmClothesModelScreen");
	}

	public object GetAdditionalItem()
	{
		return _additionalItem;
	}

	public void ShowDesignScreen(DesignScreenType type = DesignScreenType.None)
	{
		_currentDesignScreenType = type;
		App.UI.ScreensManager.CreateScreen("DesignScreen");
	}

	public DesignScreenType GetCurrentDesignScreenType()
	{
		return _currentDesignScreenType;
	}

	public ListScreenType GetCurrentListScreenType()
	{
		return _listScreenType;
	}

	public ConfirmClothesScreenType GetCurrentConfirmClothesScreenType()
	{
		return _currentConfirmClothesScreenType;
	}
	#endregion

	/// <summary>
	/// Unlocks clients for the new level, flags whether any are new, and refreshes requests before
	/// any UI is shown.
	/// </summary>
	private void OnLevelUp()
	{
		int level = AppModel.Instance.PlayerProgress.Level;
		int newClientsCount = AppModel.Instance.ClientsManager.LockAndUnlockClients();
		AppModel.Instance.LevelUpManager.IsNewClientsAvailable = (newClientsCount > 0);
		AppModel.Instance.ClientsManager.RefreshNewClientRequests();

		// D2 pads to two digits: level 5 gives "PlayerLeveledUp.05", and level 123 gives
		// "PlayerLeveledUp.123".
		string leveledUpEvent = string.Format("{0}.{1}", "PlayerLeveledUp", level.ToString("D2"));
		_swrveController.AddNamedEvent(leveledUpEvent, null);

		if (AppModel.Instance.BonusRewardsManager.IsFirstRun)
		{
			// The handler is attached before Show. If Show returns false, it is removed, so the
			// footer is shown exactly once either way.
			ScratchToWinController.Complete += ScratchToWinController_Complete;

			if (!ScratchToWinController.Show())
			{
				ScratchToWinController.Complete -= ScratchToWinController_Complete;

				LevelUpUI.Instance.SetFooterLevelUp(level);
			}
		}
		else
		{
			LevelUpUI.Instance.SetFooterLevelUp(level);
		}
	}

	/// <summary>
	/// Detaches itself, so it runs once per level-up. The level-up footer then appears only if the
	/// grand-prize screen is closed by back.
	/// </summary>
	void ScratchToWinController_Complete()
	{
		ScratchToWinController.Complete -= ScratchToWinController_Complete;

		var nextGrandPrizeScreen = 
			(NextGrandPrizeScreen)App.UI.ScreensManager.CreateScreen("NextGrandPrizeScreen");
		nextGrandPrizeScreen.onClosedByBack += delegate
		{
			LevelUpUI.Instance.SetFooterLevelUp(AppModel.Instance.PlayerProgress.Level);
		};
	}

	public void RateApplication()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.bratevel.fsb");
	}

	public void SendToSupport()
	{
		// %0a is a URL-encoded newline in the mailto body. The Android version is the third
		// space-separated word of operatingSystem, so "Android OS 4.4.2 ..." gives "4.4.2". Fewer
		// than three words throws IndexOutOfRangeException.
		string bodyMsg = "%0a%0a_________________________" + "%0aPlease enter your message above this line"
							+ "%0aApp Version : " + AppModel.Instance.AppVersion
							+ "%0aAndroid Version : " + SystemInfo.operatingSystem.Split(' ')[2]
							+ "%0aDevice Model : " + SystemInfo.deviceModel;

		Application.OpenURL("mailto:support@studio.example?subject=Fashion Star Boutique support&body=" + bodyMsg);
	}

	public void GamesByCALVAVEXOpenLink()
	{
		Application.OpenURL("http://www.studio.example/games/");
	}
}
