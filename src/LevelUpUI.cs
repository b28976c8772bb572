/*
 * Runs the level-up flow: a footer banner announces the new level, then a popup shows each kind of
 * reward that level grants, one page at a time. ValidateOpts must run after the scene loads. It
 * finds the footer objects, sizes and centers them, hooks the footer tap and hides the panel.
 * SetFooterLevelUp fills the banner and marks it pending. Tapping the footer builds a queue of
 * award kinds from the model. Each close applies the current page's choice, and ShowAwardPopup
 * then takes the next page from the queue, saving and closing the popup once the queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Fashion;

/// <summary>
/// Singleton class with Level Up Event handler
/// </summary>
public class LevelUpUI
{
    /// <summary>
    /// Height of single item in LevelUp Panel
    /// </summary>
    private int ItemHeight = 192;

    /// <summary>
    /// First (highest) position of items on Y-axis. Height should be 164 ~= Top - Height / 2
    /// </summary>
    private int ItemsFirstPositionY = -325;

    /// <summary> LevelUpUI instance </summary>
    private static LevelUpUI _instance;

    /// <summary>
    /// The constructor is private, so the only instance comes from Instance.
    /// </summary>
    private LevelUpUI()
    {
    }

    /// <summary> Event OnLevelUp </summary>
    public event Action onLevelUp;

    /// <summary> Singleton instance </summary>
    public static LevelUpUI Instance
    {
        get
        {
            // The instance is created on first access and reused after that.
            if (_instance == null)
            {
                _instance = new LevelUpUI();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Validates the LevelUp Screen elements after scene is loaded
    /// </summary>
    public void ValidateOpts()
    {
        // The scene must contain an object named "Level_up_footer"; the background and both texts
        // are then looked up by name beneath it.
        _levelFooter = GameObject.Find("Level_up_footer");
        _levelBack = _levelFooter.transform.Find("Level_up_background").GetComponent<exSprite>();

        _levelTopText = _levelFooter.transform.Find("Top_level_up_header").GetComponent<exSpriteFont>();
        _levelBottomText = _levelFooter.transform.Find("Bottom_level_up_header").GetComponent<exSpriteFont>();

        Resizing();
        Positioning();

        _footerLevelUp = _levelBack.GetComponent<Button>();
        // Each call adds one more handler to the button found at that moment.
        _footerLevelUp.onClick += OnFooterLevelUpClick;

        // The panel starts hidden and is shown later by SetFooterLevelUp or ShowPanelIfYouWant.
        App.UI.LevelUpPanel.Hide();
    }

    /// <summary>
    /// Sets the footer text.
    /// </summary>
    /// <param name="level">New player level.</param>
    public void SetFooterLevelUp(int level)
    {
        string footerTopText = "You Reached Level " + level;
        string footerBottomText = "Tap to See Your Rewards!";

        _levelTopText.text = footerTopText;
        _levelBottomText.text = footerBottomText;

        // The pending flag stays set until the awards popup opens, so the banner can come back
        // whenever the main screen regains focus.
        _wannaShowLevelUpPanel = true;

        // The banner appears at once only on a main screen; otherwise it waits for
        // ShowPanelIfYouWant.
        if (App.UI.ScreensManager.GetCurrentScreen().IsMainScreen)
        {
            App.UI.LevelUpPanel.Show();
        }
    }

    /// <summary>
    /// Called from MainGenericScreen.OnFocus; it shows the banner only while a level-up is still
    /// pending.
    /// </summary>
    public void ShowPanelIfYouWant()
    {
        if (_wannaShowLevelUpPanel)
        {
            App.UI.LevelUpPanel.Show();
        }
    }

    /// <summary>
    /// Opens the level up awards popup.
    /// </summary>
    private void OpenLevelUpAwardsPopup()
    {
        // A fresh queue is built for each opening; the order of the adds below sets the page
        // order: bonus, packs, production levels, floors, new clients.
        levelUpAwardsList = new List<LevelUpAwardTypes>();

        // Every lookup uses the current player level, so the level must already be raised when the
        // footer is tapped.
        _rewards = AppModel.Instance.LevelUpManager.GetLevelReward(AppModel.Instance.PlayerProgress.Level);
        _packages = AppModel.Instance.FashionPackagesManager.GetPackagesForLevelUp(AppModel.Instance.PlayerProgress.Level);
        _productions = AppModel.Instance.ProductionLevelsManager.GetProductionLevelsByLevel(AppModel.Instance.PlayerProgress.Level);
        _floors = AppModel.Instance.Boutique.GetBoutiqueFloorsByLevel(AppModel.Instance.PlayerProgress.Level);
        _isNewClientsAvailable = AppModel.Instance.LevelUpManager.IsNewClientsAvailable;

        // A null reward means no bonus page. The three collections are read through Count, so
        // their managers must return empty collections rather than null.
        if (_rewards != null)
        {
            levelUpAwardsList.Add(LevelUpAwardTypes.BonusAward);
        }

        if (_packages.Count > 0)
        {
            levelUpAwardsList.Add(LevelUpAwardTypes.PackageAward);
        }

        if (_productions.Count > 0)
        {
            levelUpAwardsList.Add(LevelUpAwardTypes.ProductionAward);
        }

        if (_floors.Count > 0)
        {
            levelUpAwardsList.Add(LevelUpAwardTypes.FloorAward);
        }

        if (_isNewClientsAvailable)
        {
            levelUpAwardsList.Add(LevelUpAwardTypes.NewClientsAward);
        }

        // The new popup's "Items" child is the parent for every award row created later.
        _levelUpBonusPopup = App.UI.ScreensManager.CreateScreenPopup("Level Up Screen").gameObject;
        _items = _levelUpBonusPopup.transform.Find("Items").gameObject;

        _levelUpBonusPopup.name = "Level_up";

        // This shows the first page; with an empty queue it instead saves and destroys the popup
        // straight away.
        ShowAwardPopup();

        // Clearing the flag keeps the banner from reappearing on the next main-screen focus.
        _wannaShowLevelUpPanel = false;

        App.UI.LevelUpPanel.Hide();
    }

    /// <summary>
    /// Show the next awad popup.
    /// </summary>
    private void ShowAwardPopup()
    {
        // An empty queue means every page has been shown, so control goes to the closing branch.
        if (levelUpAwardsList.Count > 0)
        {
            // Rows from the previous page are destroyed before the new page's rows are created.
            foreach (Transform tr in _levelUpBonusPopup.transform.Find("Items"))
            {
                UnityEngine.Object.DestroyObject(tr.gameObject);
            }

            // The choice resets to the first pack, so closing a pack page without tapping a row
            // takes pack 0.
            _selectedIndexPack = 0;

            // The head is read here and removed only at the end, so currentAwardType still names
            // the shown page when OnClose runs.
            currentAwardType = levelUpAwardsList[0];

            switch (currentAwardType)
            {
            case LevelUpAwardTypes.BonusAward:
                _levelUpBonusPopup.transform.Find("Popup_header_contaner").transform.Find("Title").GetComponent<exSpriteFont>().text = "LEVEL " + AppModel.Instance.PlayerProgress.Level + " UNLOCKS...";
                _levelUpBonusPopup.transform.Find("Level_title_items").GetComponent<exSpriteFont>().text = string.Empty;
                _levelUpBonusPopup.transform.Find("Button_Container").Find("Title").GetComponent<exSpriteFont>().text = "Continue";

                ShowLevelRewards();
                break;

            case LevelUpAwardTypes.PackageAward:
                string firstButtonText = "Select Pack";

                // With a single pack there is nothing to choose, so the button just says Continue.
                if (_packages.Count == 1)
                {
                    firstButtonText = "Continue";
                }
                _levelUpBonusPopup.transform.Find("Popup_header_contaner").transform.Find("Title").GetComponent<exSpriteFont>().text = "LEVEL " + AppModel.Instance.PlayerProgress.Level + " UNLOCKS...";
                _levelUpBonusPopup.transform.Find("Level_title_items").GetComponent<exSpriteFont>().text = "Select ONE design pack";
                _levelUpBonusPopup.transform.Find("Button_Container").Find("Title").GetComponent<exSpriteFont>().text = firstButtonText;

                ShowLevelPackage();
                break;

            case LevelUpAwardTypes.ProductionAward:
                _levelUpBonusPopup.transform.Find("Popup_header_contaner").transform.Find("Title").GetComponent<exSpriteFont>().text = "More!";
                _levelUpBonusPopup.transform.Find("Level_title_items").GetComponent<exSpriteFont>().text = string.Empty;
                _levelUpBonusPopup.transform.Find("Button_Container").Find("Title").GetComponent<exSpriteFont>().text = "Continue";

                ShowProductions();
                break;

            case LevelUpAwardTypes.NewClientsAward:
                _levelUpBonusPopup.transform.Find("Popup_header_contaner").transform.Find("Title").GetComponent<exSpriteFont>().text = "More!";
                _levelUpBonusPopup.transform.Find("Level_title_items").GetComponent<exSpriteFont>().text = string.Empty;
                _levelUpBonusPopup.transform.Find("Button_Container").Find("Title").GetComponent<exSpriteFont>().text = "Continue";

                ShowNewClients();
                break;

            case LevelUpAwardTypes.FloorAward:
                _levelUpBonusPopup.transform.Find("Popup_header_contaner").transform.Find("Title").GetComponent<exSpriteFont>().text = "LEVEL " + AppModel.Instance.PlayerProgress.Level + " UNLOCKS...";
                _levelUpBonusPopup.transform.Find("Level_title_items").GetComponent<exSpriteFont>().text = string.Empty;
                _levelUpBonusPopup.transform.Find("Button_Container").Find("Title").GetComponent<exSpriteFont>().text = "Continue";

                ShowFloors();
                break;
            }

            // Removing the head means the next close shows the following award kind.
            levelUpAwardsList.RemoveAt(0);
        }
        else
        {
            // The model is saved before the popup is torn down.
            AppModel.Instance.Serialize();
            App.UI.ScreensManager.DestroyScreenPopup();

            //Ask user to rate us if a new level is reached
            var playerProgress = AppModel.Instance.PlayerProgress;
            var gameBalance = AppModel.Instance.GameBalance;

            // The prompt appears only when the level equals the configured threshold exactly, so
            // it comes up on that one level-up.
            if (playerProgress.Level == gameBalance.MinLevelForRatingPrompt)
            {
                ShowRatePopup();
            }
        }
    }

    private void ShowRatePopup()
    {
        // RateApplication is passed as the second action; the null before it leaves the other
        // action without a callback.
        Action closeAction = App.Controller.RateApplication;

        Popup.Show(
            "Rate Fashion Star Boutique",
            "Please take a moment to rate\r\nFashion Star Boutique.",
            "No, thanks",
            "Rate",
            null,
            closeAction
            );
    }

    /// <summary>
    /// Sets the selected package.
    /// </summary>
    /// <param name="index">Item index.</param>
    private void SetSelectedPackage(int index)
    {
        // OnClose reads this stored index to apply the chosen pack.
        _selectedIndexPack = index;

        // Rows are matched through the index suffix in their names, and only the matching row
        // keeps its selector visible.
        foreach (Transform tr in _levelUpBonusPopup.transform.Find("Items"))
        {
            if (GetItemIndex(tr.name) == index)
            {
                Utilities.SetObjectVisibility(tr.transform.Find("Item_selector").gameObject, true);
            }
            else
            {
                Utilities.SetObjectVisibility(tr.transform.Find("Item_selector").gameObject, false);
            }
        }
    }

    /// <summary>
    /// Positions the LevelUp background
    /// </summary>
    private void Positioning()
    {
        // centering picture of Level Up popup
        _levelFooter.transform.position = new Vector3(
            MainCamera.Instance.ScreenRect.center.x,
            MainCamera.Instance.ScreenRect.y,
            _levelFooter.transform.position.z);

        // centering texts of Level Up popup
        _levelTopText.transform.position = new Vector3(
            MainCamera.Instance.ScreenRect.center.x,
            _levelTopText.transform.position.y,
            _levelTopText.transform.position.z);

        // Only x is changed, so each text keeps its height and depth inside the banner.
        _levelBottomText.transform.position = new Vector3(
          MainCamera.Instance.ScreenRect.center.x,
          _levelBottomText.transform.position.y,
          _levelBottomText.transform.position.z);
    }

    /// <summary>
    /// Positioning the Level UP popup
    /// </summary>
    /// <param name="levelPopupBonus">Level bonus gameObject</param>
    private void Positioning(GameObject levelPopupBonus)
    {
        // centering Level Up bonus popup based on camera view 
        levelPopupBonus.transform.position = new Vector3(
            MainCamera.Instance.ScreenRect.x,
            MainCamera.Instance.ScreenRect.y + MainCamera.Instance.ScreenRect.height,
            levelPopupBonus.transform.position.z);

        // moving level title to center of screen
        exSpriteFont title = levelPopupBonus.transform.Find("Level_title_items").GetComponent<exSpriteFont>();
        exSpriteFont levelHeader = levelPopupBonus.transform.Find("Popup_header_contaner").transform.Find("Title").GetComponent<exSpriteFont>();
        Transform buttonContainer = levelPopupBonus.transform.Find("Button_Container").transform;

        title.transform.position = new Vector3(
            MainCamera.Instance.ScreenRect.center.x,
            title.transform.position.y,
            title.transform.position.z);

        buttonContainer.transform.position = new Vector3(
            MainCamera.Instance.ScreenRect.center.x,
            buttonContainer.transform.position.y,
            buttonContainer.transform.position.z);

        levelHeader.transform.position = new Vector3(
            MainCamera.Instance.ScreenRect.center.x,
            levelHeader.transform.position.y,
            levelHeader.transform.position.z);
    }

    /// <summary>
    /// Resizing the Level Up background
    /// </summary>
    private void Resizing()
    {
        // The banner background is stretched to the full visible screen width.
        _levelBack.width = MainCamera.Instance.ScreenRect.width;
    }

    /// <summary>
    /// Resizing the Level up popup
    /// </summary>
    /// <param name="obj">Level up popup</param>
    private void Resizing(exSprite obj)
    {
        obj.width = MainCamera.Instance.ScreenRect.width;
        if (obj.name == "Level_up_popup_background")
        {
            obj.height = MainCamera.Instance.ScreenRect.height;
        }
    }

    #region AwardsInitMethods

    private void ShowLevelRewards()
    {
        // There are always two rows: coins at row 0 and gift cards at row 1.
        for (int i = 0; i < 2; i++)
        {
            switch (i)
            {
            case 0:
                CreateAwardItem("item4_levelup-cash", "You received " + _rewards.Coins + " coins", i);
                break;
            case 1:

                // The singular is used for exactly one card; for example, Cards = 3 gives "You
                // received 3 Gift cards".
                string strCards = _rewards.Cards == 1 ? "card" : "cards";
                CreateAwardItem("item1_levelup-cards_icon", "You received " + _rewards.Cards + " Gift " + strCards, i);
                break;
            }
        }
        
        // The reward is credited as soon as the page is built, not when the player closes it.
        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        progress.AddCash( _rewards.Coins );
        progress.AddGiftCards( _rewards.Cards );
    }

    private void ShowLevelPackage()
    {
        // Row flags: with several packs, the first row gets the magnifier, the selector and a
        // click area, and later rows get the magnifier and a click area without the selector; a
        // lone pack gets only the magnifier.
        int packageNumber = 0;
        foreach (Package package in _packages)
        {
            if (packageNumber > 0)
            {
                CreateAwardItem("item2_levelup-hanger_icon", package.Name, packageNumber, true, false, true);
            }
            else if (_packages.Count == 1)
            {
                CreateAwardItem("item2_levelup-hanger_icon", package.Name, packageNumber, true, false, false);
            }
            else
            {
                CreateAwardItem("item2_levelup-hanger_icon", package.Name, packageNumber, true, true, true);
            }

            packageNumber += 1;
        }
    }

    private void ShowProductions()
    {
        // The magnifier is shown here, so OnViewButtonClick can open the production levels list.
        CreateAwardItem("item5_levelup-clock_icon", "You've unlocked new Production Levels!", 0, true);
    }

    private void ShowFloors()
    {
        CreateAwardItem("item3_levelup-boutiquefloor", "New floor avaliable in the boutique", 0);
    }

    private void ShowNewClients()
    {
        CreateAwardItem("studio-contact-btn", "New Clients have been found!", 0);
    }

    #endregion AwardsInitMethods

    #region Instantiate Items in Pop Up

    /// <summary>
    /// Creates awards item.
    /// </summary>
    /// <param name="iconName">Icon specific sprite name.</param>
    /// <param name="itemText">Item text.</param>
    /// <param name="i">Item index.</param>
    /// <param name="showView">If set to <c>true</c> shows view button.</param>
    /// <param name="showSelector">If set to <c>true</c> shows item selector.</param>
    /// <param name="clickable">If set to <c>true</c> makes package item clickable.</param>
    private void CreateAwardItem(string iconName, string itemText, int i, bool showView = false, bool showSelector = false, bool clickable = false)
    {
        // Row i is placed at y = -325 - 192 * i; rows 0, 1 and 2 sit at -325, -517 and -709.
        GameObject item = Utilities.CreateObject(
            ResourceHolder.Instance.LevelUpItemPrefab,
            _items,
            new Vector3(0, ItemsFirstPositionY - ItemHeight * i, 0));

        // GetItemIndex reads the row index back from this name suffix in the click handlers.
        item.name = "Award_item_" + i;

        exSpriteFont itemTitle = item.transform.Find("Item_title").GetComponent<exSpriteFont>();
        exSprite icon = item.transform.Find("Item_icon").GetComponent<exSprite>();

        item.transform.Find("Item_magnifier").gameObject.SetActive(showView);

        icon.SetSprite(iconName);

        // Title text is wrapped to a width of 350 before it is assigned.
        itemTitle.text = Utilities.WrappedText(itemText, 350, itemTitle);

        item.transform.Find("Back_block").gameObject.SetActive(clickable);
        item.transform.Find("Item_selector").gameObject.SetActive(showSelector);

        Button button = item.transform.Find("Item_magnifier").GetComponent<Button>();
        // The view handler is attached even when the magnifier is inactive.
        button.onClick += OnViewButtonClick;

        if (clickable)
        {
            Button backButton = item.transform.Find("Back_block").GetComponent<Button>();
            // Only clickable rows select a pack when their background block is tapped.
            backButton.onClick += OnClickPackageItemClick;
        }
    }

    private void OnClickPackageItemClick(Button button)
    {
        // The clicked block's parent is the row itself, whose name carries the index.
        SetSelectedPackage(GetItemIndex(button.transform.parent.name));   
    }

    /// <summary>
    /// Handles click on view button to show proper layered list.
    /// </summary>
    /// <param name="button">Button clicked.</param>
    private void OnViewButtonClick(Button button)
    {
        // View clicks on other award kinds do nothing.
        switch (currentAwardType)
        {
        case LevelUpAwardTypes.PackageAward:
            int packageindex = GetItemIndex(button.transform.parent.name);
            Package package = _packages[packageindex];
            LayeredList packageList = ListGenerator.CreatePackageList(package, false, true);
            // The list's bottom button goes back and then closes the pack page just as Continue
            // would, which applies the pack currently selected.
            packageList.OnBottomButtonClickDelegate = OnDestroyScreenPopup;
            packageList.OnSelectedItemInLayeredListDelegate = OnPackageItemSelected;
            packageList.SetButton("Select Pack", true, false);

            App.Controller.ShowLayeredList(packageList, ListScreenType.PackageList);
            break;

        case LevelUpAwardTypes.ProductionAward:
            App.UI.ScreensManager.CreateScreen("ProductionLevelsListScreen");
            break;
        }
    }

    /// <summary>
    /// Handles action on package item click.
    /// </summary>
    /// <param name="item">Item that was clicked.</param>
    private void OnPackageItemSelected(object item, object additionalItem = null)
    {
        // This is an exact type check, so only a plain ClothesModel opens the purchase
        // confirmation.
        if (item.GetType() == typeof(ClothesModel))
        {
            ClothesModel clothesModel = (ClothesModel)item;
            App.Controller.ShowConfirmationClothesModelScreen(ConfirmClothesScreenType.Purchase, clothesModel);
        }
    }

    /// <summary>
    /// Handles click on Layered List Close button.
    /// </summary>
    /// <param name="collection">Current LayeredList instance.</param>
    private void OnDestroyScreenPopup(object collection, object additionalItem = null)
    {
        // BackScreen leaves the list first; OnClose then applies the page's choice and moves to
        // the next award.
        App.UI.ScreensManager.BackScreen(false);
        OnClose();
    }

    #endregion Instantiate Items in Pop Up

    #region Custom Events

    /// <summary>
    /// Handles LevelUp button click.
    /// </summary>
    /// <param name="obj">LevelUp Panel button changed</param>
    private void OnFooterLevelUpClick(Button obj)
    {
        // The popup is opened first because _levelUpBonusPopup, which is used below to find the
        // close button, is assigned there.
        OpenLevelUpAwardsPopup();
        App.Controller.AudioController.PlaySound(SoundCode.RequestResoluition);

        if (onLevelUp != null)
        {
            onLevelUp();
        }

        Button btnClose = _levelUpBonusPopup.transform.Find("Button_Container").Find("Button").GetComponent<Button>();
        btnClose.onClick += OnCloseButtonClick;
    }

    /// <summary>
    /// Handles Awards Popup button clicks.
    /// </summary>
    /// <param name="obj">Button clicked</param>
    private void OnCloseButtonClick(Button obj)
    {
        OnClose();
    }

    /// <summary>
    /// Called after Awards Popup is closed.
    /// </summary>
    private void OnClose()
    {
        // Only the pack page has a choice to apply. Bonus rewards are credited when their page is
        // built, and the other pages only show information.
        switch (currentAwardType)
        {
        case LevelUpAwardTypes.BonusAward:
            break;

        case LevelUpAwardTypes.PackageAward:
            int playerLevel = AppModel.Instance.PlayerProgress.Level;
            // _selectedIndexPack defaults to 0 and changes when a pack row is tapped.
            Package package = _packages[_selectedIndexPack];
            AppModel.Instance.FashionPackagesManager.ProcessPackagesForLevelUp(playerLevel, package);
            break;

        case LevelUpAwardTypes.ProductionAward:
            break;
        }

        // Each close moves the popup to the next queued award, or finishes the flow.
        ShowAwardPopup();
    }

    #endregion Custom Events

    #region HelpingMethods

    /// <summary>
    /// Gets the index of an item in itemname.
    /// </summary>
    /// <returns>Item index.</returns>
    /// <param name="objectName">Object name.</param>
    private int GetItemIndex(string objectName)
    {
        // Reads only the last character of the name; for example, "Award_item_2" gives 2.
        return int.Parse(objectName.Substring(objectName.Length - 1, 1));
    }

    #endregion HelpingMethods

    private Button _footerLevelUp;
    private GameObject _items;
    private exSprite _levelBack;
    private exSpriteFont _levelBottomText;
    private GameObject _levelFooter;
    private exSpriteFont _levelTopText;
    private GameObject _levelUpBonusPopup;
    /// <summary>
    /// The packs offered at the current level; rows and _selectedIndexPack index into this
    /// collection.
    /// </summary>
    private ReadOnlyCollection<Package> _packages;
    private ReadOnlyCollection<ProductionLevel> _productions;
    private ReadOnlyCollection<BoutiqueFloor> _floors;
    private LevelUpReward _rewards;
    /// <summary>
    /// The index of the pack row currently selected on the pack page.
    /// </summary>
    private int _selectedIndexPack;
    private enum LevelUpAwardTypes
    {
        BonusAward,
        PackageAward,
        ProductionAward,
        FloorAward,
        NewClientsAward,
    }
    private LevelUpAwardTypes currentAwardType;
    /// <summary>
    /// The queue of award pages still to show; its head is the current page.
    /// </summary>
    private List<LevelUpAwardTypes> levelUpAwardsList;
    /// <summary>
    /// Set when a level-up is announced and cleared when the awards popup opens.
    /// </summary>
    private bool _wannaShowLevelUpPanel;
    private bool _isNewClientsAvailable;
}
