/*
 * The first page of the main slide menu. Start sets the screen's identity and flags, fills each
 * menu row's title and "New" badge from the GlobalVars arrays by row index, pins the row arrows
 * near the right edge, and hooks both menu buttons to one handler that dispatches on the button
 * tag. Each LateUpdate then fades all of the screen's ex children according to how far the slide
 * menu has moved from its origin.
 */
using UnityEngine;

public class MainMenuScreen : MainGenericScreen
{

	public Texture2D arrowActive;

	public Texture2D arrowPassive;

    [SerializeField]
    private Button mainMenuButton1;

    [SerializeField]
    private Button mainMenuButton2;

    private GameObject menu;

	private Transform _sliderMenu;
	private float _prevAlpha;

	public override void Start()
	{
		ScreenID = "MainMenuScreen";
		setScreenName(ScreenNames.MAIN_MENU_SCREEN);
		SetShowGoods(true);
		SetShowExp(true);
		menu = GameObject.Find("MainMenuScreen");
		_sliderMenu = GameObject.Find("SlideMenu").transform;
		validateButtonParameters();
		transform.position = Utilities.AlignPosition(gameObject, AlignHorizontal.LEFT);
		mainMenuButton1.onClick += MainMenuButton_onClick;
		mainMenuButton2.onClick += MainMenuButton_onClick;
		base.Start();
	}

	private void MainMenuButton_onClick(Button button)
	{
        if (App.UI.SlideMenu.ScreenWasChanged)
        {
            return;
        }

		// Only the HomeMenu1 and HomeMenu2 tags lead anywhere; any other tag does nothing.
		switch(button.tag)
		{
		case "HomeMenu1":
			App.UI.ScreensManager.CreateScreen("PortfolioScreen");
			break;
		case "HomeMenu2":
			App.Controller.MarketController.ShowMarketList(MarketController.GetMoreType.None);
			break;
		}
	}

	private void LateUpdate()
	{
		UpdateAlpha();
	}

	private void validateButtonParameters()
	{
		// i is the index of the top-level row under MainMenuScreen, so homeMenuTitle and
		// homeMenuNew need an entry for every row that has a Title or New child.
		int i = 0;
		exSpriteFont title;
		foreach (Transform item in menu.transform)
		{
			foreach (Transform child in item)
			{
				switch(child.name)
				{
				case "Title":
					title = child.GetComponent<exSpriteFont>();
					title.text = GlobalVars.homeMenuTitle[i];
					break;
				case "New":
					child.gameObject.SetActive(GlobalVars.homeMenuNew[i]);
					break;
				case "Arrow":
					Rect screenRect = MainCamera.Instance.ScreenRect;
					Vector3 arrowPos = child.localPosition;
					// The arrow's x is set to screen width minus screen x minus 50, while its y
					// and z are kept.
					child.localPosition = new Vector3(screenRect.width - screenRect.x - 50, arrowPos.y, arrowPos.z);
					break;
				}
			}
			i++;
		}
	}

	private void UpdateAlpha()
	{
		// The alpha is (W + x) / W with W = itemWidthWithGap. At x = 0 it is 1, at x = -W it is 0
		// and at x = -W/2 it is 0.5. It is not clamped, so x > 0 gives more than 1.
		float value = (GlobalVars.itemWidthWithGap + _sliderMenu.position.x) / GlobalVars.itemWidthWithGap;
		// Skips walking all the children when the alpha has not changed since the last frame.
		if (Mathf.Approximately(_prevAlpha, value))
		{
			return;
		}
		_prevAlpha = value;
		Utilities.SetAllExChildAlpha(gameObject, value);
	}

}
