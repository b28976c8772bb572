/*
 * Builds and holds the app's top-level UI objects. The constructor shares one screens manager with
 * the slide menu and then builds the main GUI manager around this object.
 */
using UnityEngine;

public class AppUI : IAppUI
{
	private HintUI _hintUI;

	public AppUI(SlideMenu slideMenu, BackgroundButton bgButton)
	{
		LevelUpPanel = LevelUpBottomPanel.Instance;

		this.BackgroundButton = bgButton;
		this.SlideMenu = slideMenu;
        this.ScreensManager = new ScreensManager();
        slideMenu.ScreensManager = (ScreensManager)this.ScreensManager;

		this.MainGuiManager = new MainGuiManager(this);
	}

	public IScreensManager ScreensManager { get; private set; }
	public IMainGuiManager MainGuiManager { get; private set; }
	public ISlideMenu SlideMenu { get; private set; }
	public LevelUpBottomPanel LevelUpPanel { get; set; }
	public BackgroundButton BackgroundButton { get; private set; }

	public bool IsHintOnScreen
	{
		get
		{
			return _hintUI != null && _hintUI.IsActive;
		}
	}

	public void ShowHint()
	{
		// The hint is created on the first call, and every later call reuses that same instance.
		if (_hintUI == null)
			_hintUI = new HintUI();
		_hintUI.Show();
	}
}
