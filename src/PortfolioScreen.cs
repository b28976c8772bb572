/*
 * Portfolio screen with two list views built by ListGenerator. The current-portfolio button lists
 * designs grouped by model. Choosing a design opens the confirmation screen, and the bottom
 * Archive button leads through a confirmation popup and a name prompt to a new archived
 * collection. The archive button lists saved collections, where choosing an item opens the
 * confirmation screen and the bottom button deletes the chosen collection after confirmation. Both
 * lists show a warning popup instead of opening when they are empty.
 */
using Fashion;
using UnityEngine;

public class PortfolioScreen : GenericScreen
{
    #region Serialize

    [SerializeField] private Button _archiveButton;
    [SerializeField] private Button _currentPortfolioButton;

    #endregion


    /// <summary>
    /// Collection picked for deletion, kept between the confirmation popup and
    /// ButtonDeleteCollection.
    /// </summary>
    private ArchivedCollection _currentCollection;

    /// <summary>
    /// Most recently built list, replaced each time either list is shown.
    /// </summary>
    private LayeredList _currentLayeredList;

    public PortfolioScreen()
    {
    }

    public override void Start()
    {
        ScreenID = "PortfolioScreen";
        setScreenName(ScreenNames.PORTFOLIO_SCREEN);
        SetShowGoods(false);
        SetShowExp(false);

        _archiveButton.onClick += ArchiveButton_onClick;
        _currentPortfolioButton.onClick += CurrentPortfolioButton_onClick;

        base.Start();
    }

    private void CurrentPortfolioButton_onClick(Button button)
    {
        ShowModelCLothesList(null);
    }

    private void ArchiveButton_onClick(Button button)
    {
        Debug.Log("archived");
        ShowCollectionsList(null);
    }


    public void ShowModelCLothesList(Client forCLient)
    {
        var portfolio = AppModel.Instance.PortfolioManager;

        _currentLayeredList = ListGenerator.CreateListByModelGroups(portfolio.GetAllGroups());

        // An empty list only shows a warning popup; no delegates are attached and no list is
        // shown.
        if (_currentLayeredList.Categories.Count <= 0)
        {
            Popup.ShowWarning("No designs",
                              "You don't have any designs. Once you have made a design you can view it in your Portfolio.");
            return;
        }

        // Delegates are attached before the list is handed to the controller.
        _currentLayeredList.OnSelectedItemInLayeredListDelegate = onClothesModelChoosed;
        _currentLayeredList.OnBottomButtonClickDelegate = OnArchiveButton;
        _currentLayeredList.SetButton("Archive", true);
        App.Controller.ShowLayeredList(_currentLayeredList, ListScreenType.Portfolio);
    }

    public void onClothesModelChoosed(object item, object additionalItem = null)
    {
        var portfolio = AppModel.Instance.PortfolioManager;
        // Items in this list are cast to DesignedClothesItem, so the list generator must supply
        // that type.
        var modelItem = (DesignedClothesItem) item;

        portfolio.SetCurrentItem(modelItem);

        // The portfolio's current item is set first, since the confirmation screen is given null
        // here.
        App.Controller.ShowConfirmationClothesModelScreen(ConfirmClothesScreenType.Portfolio, null);
    }

    public void OnArchiveButton(object collection, object additionalItem = null)
    {
        // ButtonArchive is passed as the popup's callback; the collection argument is not used.
        Popup.Show("Make Collection?",
                   "Are you sure you want to pull all of your designs in a collection? You will not be able to sell these designs in the Boutique.",
                   "No", "Yes", null, ButtonArchive);
    }

    private void ButtonArchive()
    {
        var archive = AppModel.Instance.ArhiveManager;
        // The default name counts existing collections: with 2 collections the prompt is prefilled
        // with "Collection 3".
        var num = archive.GetCollections().Count + 1;
        var inputText = "Collection " + num;

        Popup.ShowTextInput("Enter a name of this collection",
                            inputText,
                            OnArchivePopupSaveText);
    }

    public void OnArchivePopupSaveText(string text)
    {
        var archive = AppModel.Instance.ArhiveManager;
        archive.AddCollection(text);
        // After saving, the list screen is closed by going back one screen.
        App.UI.ScreensManager.BackScreen(false);
    }

    public void ShowCollectionsList(Client forCLient)
    {
        var archive = AppModel.Instance.ArhiveManager;

        _currentLayeredList = ListGenerator.CreateListByCollections(archive.GetCollections());

        if (_currentLayeredList.Categories.Count <= 0)
        {
            Popup.ShowWarning("No archived collections",
                              "You don't have any collections. Once you have made a collection you can view it in your Portfolio.");
            return;
        }

        _currentLayeredList.OnSelectedItemInLayeredListDelegate = OnCollectionChoosed;
        _currentLayeredList.OnBottomButtonClickDelegate = OnDeleteCollection;
        _currentLayeredList.SetButton("Delete Collection", false, true);
        App.Controller.ShowLayeredList(_currentLayeredList, ListScreenType.Archive);
    }

    public void OnCollectionChoosed(object item, object additionalItem = null)
    {
        var archive = AppModel.Instance.ArhiveManager;
        var modelItem = (DesignedClothesItem) item;

        archive.SetCurrentItem(modelItem);

        App.Controller.ShowConfirmationClothesModelScreen(ConfirmClothesScreenType.Archive, null);
    }

    private void OnDeleteCollection(object collection, object additionalItem = null)
    {
        // Stored because the confirmation popup's callback takes no arguments.
        _currentCollection = (ArchivedCollection) collection;
        Popup.Show("Are you sure?",
                   "Do you really want to delete this\ncollection? You will not be able to\nrecover these items.", "No",
                   "Yes", null,
                   ButtonDeleteCollection);
    }

    private void ButtonDeleteCollection()
    {
        var archive = AppModel.Instance.ArhiveManager;
        // Removes the collection remembered in OnDeleteCollection, then goes back one screen.
        archive.RemoveCollection(_currentCollection);
        App.UI.ScreensManager.BackScreen(false);
    }
}
