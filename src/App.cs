/*
 * Unity entry component that builds the static Controller and UI, then drives session lifecycle.
 * Awake creates controllers and starts analytics. Start sets up the first screen and tutorial.
 * Update handles the Escape back/quit flow. Pause, resume and quit end or restart sessions and
 * save or restore the model and controller state. The static _dontSaveAppModelOnQuit flag lets the
 * drop-saves and no-save quit paths skip the final save.
 */
using System.Collections;

using Fashion;

using UnityEngine;

public class App : MonoBehaviour
{
	[SerializeField]
	private ScratchToWinController _scratchToWinController;

	[SerializeField]
	private SlideMenu _slideMenu;

	[SerializeField]
	private TutorialController _tutorialPrefab;

	[SerializeField]
	private BackgroundButton _backgroundButton;

	[SerializeField]
	private SwrveComponent _swrve;

	[SerializeField]
	private OfferWallController _offerWallController;

	public static IAppUI UI { get; private set; }

	public static IAppController Controller { get; private set; }

	/// <summary>
	/// Start sets this from tutorial completion. Escape navigates back only while it is true.
	/// </summary>
	public static bool IsBackEnabled { get; set; }

	private static bool _dontSaveAppModelOnQuit = false;

	private void Awake()
	{
		AppModel.Instance.StartSession();

		Controller = new AppController(_scratchToWinController, _offerWallController);
		// UI must exist before MobClixController is built, since that constructor reads
		// UI.ScreensManager.
		UI = new AppUI(_slideMenu, _backgroundButton);

		Controller.SwrveController.Start(_swrve);
		Controller.MobclixController = new MobClixController(UI.ScreensManager);
		Controller.FlurryController.StartSession();
		Controller.W3iController.StartSession();

		// The Tapjoy SDK is started only on device builds; QuitCoroutine skips its shutdown in the
		// editor to match.
		if (!Application.isEditor)
		{
			Controller.TapjoyController.Start();
		}

		Controller.AdsController.Init();
	}

	private void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		LevelUpUI.Instance.ValidateOpts();
		UI.ScreensManager.GetCurrentScreen().Focus();
		UI.MainGuiManager.UpdateGUI();
		Controller.AudioController.PlaySound(SoundCode.StartupApplication);

		Instantiate(_tutorialPrefab);

		// After a failed load, the tutorial is skipped and the player is offered a purchase
		// restore.
		if (AppModel.Instance.SerializationError == true)
		{
			AppModel.Instance.Tutorial.Skip();

			Popup.Show("Critical Error :(",
						"Sorry, could not load your progress. Do you want to restore purchased packages?",
						"No", "Yes", null,
						() => InAppPurchaseController.RestoreTransactions());
		}

		Controller.AdsController.StartupApplication();

		if (!AppModel.Instance.Tutorial.IsFinished)
		{
			IsBackEnabled = false;
		}
		else
		{
			IsBackEnabled = true;
		}
	}

	private void Update()
	{
		// Debug slow motion: F3 sets time scale to 0.1, and nothing here sets it back.
		if (Input.GetKeyDown(KeyCode.F3))
		{
			Time.timeScale = 0.1f;
		}

		// Escape checks run in priority order: an open popup screen or an unfinished tutorial
		// blocks everything. A basic popup is closed. A screen that can go back does so. Otherwise
		// a quit confirmation appears.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (UI.ScreensManager.PopupScreen != null)
			{
				return;
			}

			if (!AppModel.Instance.Tutorial.IsFinished)
			{
				return;
			}

			if (BasicPopup.CurrentPopup != null)
			{
				BasicPopup.CurrentPopup.Close();
				return;
			}

			GenericScreen screen = UI.ScreensManager.GetCurrentScreen();
			if (screen.CanGoBack || screen is BoutiqueScreen)
			{
				if (IsBackEnabled)
				{
					UI.ScreensManager.BackScreen(true);
					return;
				}
			}

			Popup.Show("Game Quit", "Are you sure you want to Quit the game?",
						"No", "Yes", null,
						() => StartCoroutine(QuitCoroutine()));
		}
	}

	IEnumerator QuitCoroutine()
	{
		if (!Application.isEditor)
		{
			Controller.TapjoyController.ShutDown();
		}

		var swrveController = Controller.SwrveController;
		swrveController.AddSessionEnd();
		swrveController.SaveData();

		Controller.FlurryController.EndSession();
		Controller.W3iController.EndSession();

		// WaitForSeconds uses scaled time. After F3 sets the scale to 0.1, this 0.25 s wait lasts
		// about 2.5 s in real time.
		yield return new WaitForSeconds(0.25f);

		Application.Quit();
	}

	private void OnApplicationQuit()
	{
		AppModel.Instance.EndSession();

		SaveAppModel();
	}

	private void OnApplicationPause(bool pause)
	{
		// On resume, saved controller state is restored and sessions restart. On pause, the mirror
		// steps end sessions and save both the model and controller state.
		if (!pause)
		{
			Controller.Deserialize();
			AppModel.Instance.StartSession();

			var swrveController = Controller.SwrveController;
			swrveController.LoadABTests();
			swrveController.AddSessionStart();

			Controller.FlurryController.StartSession();
			Controller.W3iController.StartSession();
			Controller.TapjoyController.GetReward();
		}
		else
		{
			AppModel.Instance.EndSession();

			var swrveController = Controller.SwrveController;
			swrveController.AddSessionEnd();
			swrveController.SaveData();

			Controller.FlurryController.EndSession();
			Controller.W3iController.EndSession();

			SaveAppModel();
			Controller.Serialize();
		}
	}

	/// <summary>
	/// Setting the flag first stops OnApplicationQuit from writing the model back after the saves
	/// are dropped.
	/// </summary>
	public static void DropSavesAndQuit()
	{
		_dontSaveAppModelOnQuit = true;
		AppModel.Instance.DropSaves();
		Application.Quit();
	}
	public static void QuitWithoutSaving()
	{
		_dontSaveAppModelOnQuit = true;
		Application.Quit();
	}

	private void SaveAppModel()
	{
		if (_dontSaveAppModelOnQuit)
		{
			return;
		}
		
		AppModel.Instance.Serialize();
	}
}
