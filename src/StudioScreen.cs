/*
 * Runs the studio screen, which keeps at most one panel open over its buttons: contact list,
 * client profile, client request, commission request or bonus tasks. Every panel change goes
 * through the CurrentPanel setter. It parents and animates the new panel, unloads unused assets,
 * briefly disables buttons and updates the shared GUI. Back walks from request to profile to
 * contact list when the panel chain began at the contact list; otherwise back just closes the
 * panel. Accepting a request starts the design wizard, and unpaid commissions first cost gift
 * cards. The screen's alpha follows the slider position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class StudioScreen : MainGenericScreen {

    #region Serialized
    [SerializeField]
    private Button _clientsButton;

    [SerializeField]
    private Button _bonusTasksButton;

    [SerializeField]
    private Button _designScreenButton;

    [SerializeField]
    private ClientRequestPanel _clientRequestPanelPrefab;

    [SerializeField]
    private ContactListPanel _contactListPrefab;

    [SerializeField]
    private AllClientsProfilesPanel _allClientsProfilesPanelPrefab;

    [SerializeField]
    private CommisionRequestPanel _commisionRequestPanelPrefab;

    [SerializeField]
    private BonusTasksPanel _bonusTasksPrefab;

    [SerializeField]
    private StudioScreenLeftPanel _leftPanel;

    [SerializeField]
    private GameObject _debugPanel;

    [SerializeField]
    private FlipEffectHelper _flipper;
    #endregion

    /// <summary>
    /// Raised each time a commission request panel is shown, after the panel's event handlers are
    /// attached.
    /// </summary>
    public static event Action onComissionRequest;

    public const float AnimationTime = 0.7f;

    /// <summary>
    /// Last alpha applied; frames where it is unchanged skip walking the children.
    /// </summary>
    private float _prevAlpha;

    private Transform _sliderMenu;

    private ClientThumb _currentClientThumb;

    /// <summary>
    /// True when the panel chain started from the contact list or bonus button, so OnBack steps
    /// back through panels instead of closing.
    /// </summary>
    private bool _shouldStackPanelsOnBack;

    /// <summary>
    /// Filled by the ClientWentToVacation event and emptied by ShowClientFarewell the next time the
    /// contact list opens.
    /// </summary>
    private List<Client> _clientsThatWentToVacation = new List<Client>();

    private GenericPanel _currentPanel;
    private GenericPanel CurrentPanel {
        get {
            return _currentPanel;
        }

        set {
            // Assigning the current panel again does nothing. When both values are null, the
            // setter returns here, so previousPanel is never null in the hide branch below.
            if (_currentPanel == value) {
                if (value != null) {
                    Debug.LogError("wtf here");
                }

                return;
            }

            GenericPanel previousPanel = _currentPanel;
            _currentPanel = value;
            if (_currentPanel == null) {
                // Closing slides the old panel out; replacing one panel with another flips between
                // them, and a first panel slides in.
                previousPanel.SlideHide(null);
            }
            else {
                _currentPanel.SetParent(this, false);
                if (previousPanel != null) {
                    _flipper.Flip(previousPanel.gameObject, _currentPanel.gameObject);
                }
                else {
                    _currentPanel.SlideAppear(null);
                }
            }

            Resources.UnloadUnusedAssets();

            // Runs on every change, so buttons stay disabled during the transition animation.
            StartCoroutine(UpdateButtonsClickabilityCoroutine());

            RefreshState();
        }
    }

    /// <summary>
    /// Back is offered only while a panel is open, and swiping only while none is.
    /// </summary>
    public override bool CanGoBack {
        get {
            return _currentPanel != null;
        }
    }

    public override bool AllowSwipe {
        get {
            return _currentPanel == null;
        }
    }

    /// <summary>
    /// Returns false only when the open panel is a ClientRequestPanel for the same client as the
    /// sender; in every other case it returns true.
    /// </summary>
    private bool ClientRequestPanelDestroyCallback(ClientRequestPanel sender) {
        if (!(CurrentPanel is ClientRequestPanel)) {
            return true;
        }

        Client c = ((ClientRequestPanel)CurrentPanel).Request.RequestingClient;
        return c != sender.Request.RequestingClient;
    }

    #region lifecycle
    protected override void Awake() {
        base.Awake();
        _clientsButton.onClick += OnContactListButton;
        _bonusTasksButton.onClick += OnBonusTasksButton;
        _designScreenButton.onClick += OnDesignScreenButton;
        _leftPanel.RequestClicked += LeftPanelRequestClicked;

        AppModel.Instance.GoalsManager.GoalCompleted += OnGoalCompleted;
        AppModel.Instance.GoalsManager.GoalCollected += OnGoalCollected;

        // The recorded clients get farewell popups the next time the contact list is opened.
        AppModel.Instance.ClientsManager.ClientWentToVacation += (client) => _clientsThatWentToVacation.Add(client);
    }

    public override void Start() {
        ScreenID = "StudioScreen";
        setScreenName(ScreenNames.STUDIO_SCREEN);
        setHint(1);

        SetShowGoods(true);
        SetShowExp(true);

        base.Start();

        // Found by the name SlideMenu.Awake gives the slider view.
        _sliderMenu = GameObject.Find("SlideMenu").transform;
        gameObject.transform.position = Utilities.AlignPosition(gameObject, AlignHorizontal.LEFT, AlignVertical.TOP);
    }

    private void LateUpdate() {
        UpdateAlpha();
    }

    private void UpdateAlpha() {
        // Example: with itemWidthWithGap 100, slider x = -200 gives alpha 1, x = -150 gives 0.5
        // and x = -100 gives 0. Alpha is full only at minus two item widths and goes negative
        // further away.
        float distance = Mathf.Abs(GlobalVars.itemWidthWithGap * 2 + _sliderMenu.transform.position.x);
        float alpha = 1.0f - distance / GlobalVars.itemWidthWithGap;
        if (Mathf.Approximately(_prevAlpha, alpha)) {
            return;
        }

        _prevAlpha = alpha;
        Utilities.SetAllExChildAlpha(gameObject, alpha);
    }
    #endregion

    #region panels handling
    public void ShowClientRequestPanel(ClientRequest request) {
        // Showing the request that is already open does nothing, so no second panel is spawned.
        if (CurrentPanel is ClientRequestPanelBase &&
            ((ClientRequestPanelBase)CurrentPanel).Request == request) {
                return;
         }

        ClientRequestPanelBase panel = null;
        if (request is CommissionClientRequest) {
            CommisionRequestPanel commisionPanel = Spawner.Instantiate(_commisionRequestPanelPrefab);
            commisionPanel.Init((CommissionClientRequest)request);
            commisionPanel.ViewThisPackClicked += ViewThisPackClicked;
            panel = commisionPanel;
        }
        else {
            ClientRequestPanel clientPanel = (ClientRequestPanel)Instantiate(_clientRequestPanelPrefab);
            clientPanel.Init(request, ClientRequestPanelDestroyCallback);
            panel = clientPanel;
        }

        // Handlers are attached after the setter has parented and animated the panel.
        CurrentPanel = panel;
        panel.Accepted += RequestAccepted;
        panel.Declined += RequestDeclined;
        panel.AnnaAsked += OnAnnaAsked;

        if (request is CommissionClientRequest) {
            if (onComissionRequest != null) {
                onComissionRequest();
            }
        }
    }

    private void ShowClientProfilePanel(Client client) {
        AllClientsProfilesPanel panel = Spawner.Instantiate(_allClientsProfilesPanelPrefab);
        CurrentPanel = panel;
        panel.Init(client);
        panel.RequestClicked += ShowClientRequestPanel;
        panel.Refreshed += OnClientProfilePanelRefreshed;
    }

    private void OnClientProfilePanelRefreshed(ClientProfilePanel panel) {
        _leftPanel.Refresh();
    }

    private void ShowContactListPanel() {
        _shouldStackPanelsOnBack = true;

        ContactListPanel contactList = (ContactListPanel)Instantiate(_contactListPrefab);
        CurrentPanel = contactList;
        ReadOnlyCollection<Client> clients = AppModel.Instance.ClientsManager.GetClientsSortedForNotepad();
        contactList.Init(clients);
        contactList.ClientThumbClicked += OnClientClicked;

        // Farewell popups queue on top of the newly opened contact list.
        ShowClientFarewell(_clientsThatWentToVacation);
    }

    /// <summary>
    /// Takes the first client off the list and shows her farewell. The popup's close callback calls
    /// this again, so with two clients the two popups show one after another and the list ends
    /// empty.
    /// </summary>
    void ShowClientFarewell(List<Client> clients) {
        if (clients.Count == 0) {
            return;
        }

        Client c = clients[0];
        clients.Remove(c);

        Popup.ShowClientPopup(AppModel.Instance.DialogueManager.GetClientFarewell(c), c.FaceImageName, () => ShowClientFarewell(clients));
    }

    private void ShowBonusTasksPanel() {
        _shouldStackPanelsOnBack = true;

        BonusTasksPanel bonusPanel = (BonusTasksPanel)Instantiate(_bonusTasksPrefab);
        CurrentPanel = bonusPanel;
    }

    private void DebugRequestsAndClients() {
        ClientsManager cm = AppModel.Instance.ClientsManager;
        ReadOnlyCollection<ClientRequest> requests = cm.GetRequests();
        Debug.Log("---------");

        foreach (ClientRequest request in requests) {
            bool isCommission = false;

            if (request is CommissionClientRequest) {
                isCommission = true;
            }

            Debug.Log("REQUEST CLIENT = " + request.RequestingClient.Name + " CLIENT-MET = " + request.RequestingClient.Met + " CLIENT-ACTIVE = " + request.RequestingClient.Active  + " CLIENT-ACTIVATED = " + request.RequestingClient.Activated + " COMISSION = " + isCommission + " XPReward = " + request.XPReward + " CashReward = " + request.CashReward + " InProgress = " + request.InProgress + " Completed = " + request.Completed);
        }
        Debug.Log("---------");

        foreach (Client client in cm.GetClients()) {
            Debug.Log("CLIENT NAME = " + client.Name + " Met = " + client.Met + " ACTIVE = " + client.Active + " ACTIVATED = " + client.Activated);
        }
        Debug.Log("---------");
    }
    #endregion

    #region overriden methods
    private void RefreshState() {
        if (CurrentPanel == null) {
            // The first two visibility flags swap depending on whether a panel is open. The open
            // panel's name replaces the screen name.
            App.UI.MainGuiManager.UpdateGUIVisibility(false, true, true, true, getScreenName());
        }
        else {
            App.UI.MainGuiManager.UpdateGUIVisibility(true, false, true, true, CurrentPanel.Name);
        }
    }

    private IEnumerator UpdateButtonsClickabilityCoroutine() {
        // Captured when the change starts, so it reflects the panel set by the call that started
        // this coroutine.
        bool buttonsEnabled = CurrentPanel == null;

        // All child buttons are off for 0.9 seconds. After that the design button is enabled only
        // when no panel is open, and debug panel buttons stay off while a panel is open.
        SetChildButtonsEnabled(gameObject, false);
        yield return new WaitForSeconds(0.9f);
        SetChildButtonsEnabled(gameObject, true);
        _designScreenButton.IsEnabled = buttonsEnabled;

        if (!buttonsEnabled && _debugPanel != null) {
            SetChildButtonsEnabled(_debugPanel, false);
        }
    }

    private void SetChildButtonsEnabled(GameObject go, bool enable) {
        // Passing true includes buttons on inactive children.
        Button[] buttons = go.GetComponentsInChildren<Button>(true);
        buttons.ForEach(b => b.IsEnabled = enable);
    }
    #endregion

    #region events processing
    private void RequestDeclined() {
        OnBack();
    }

    private void RequestAccepted(ClientRequest request) {
        if (request is CommissionClientRequest) {
            CommissionClientRequest commissionRequest = (CommissionClientRequest)request;
            // An unpaid commission whose design is not active must be bought first; paid ones, or
            // ones with an active design, go straight to the wizard.
            if (!commissionRequest.PaidFor && !commissionRequest.SpecificDesign.Active) {
                ProcessCommissionRequest(commissionRequest);
                return;
            }
        }
        else {
            // Non-commission requests are read from the open ClientRequestPanel rather than from
            // the event argument.
            request = ((ClientRequestPanel)CurrentPanel).Request;
        }

        App.Controller.DesignWizard.Start_ChooseClothesModel(request);
        CurrentPanel.Destroy();
        CurrentPanel = null;
    }

    /// <summary>
    /// Holds the commission between the confirmation popup and its Yes callback.
    /// </summary>
    CommissionClientRequest _currentCommissionClientRequest;
    private void ProcessCommissionRequest(CommissionClientRequest comissionRequest) {
        GameBalance gb = AppModel.Instance.GameBalance;
        int comissionCostCards = gb.CommissionCost;

        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        // Checks affordability only to pick between the confirmation popup and the get-more popup;
        // the purchase itself happens in OnPurchaseCommissionClientRequest.
        if (progress.CanAffordCreditCardPurchase(comissionCostCards)) {
            _currentCommissionClientRequest = comissionRequest;
            string popupBody = "Access to this special request will cost you " + comissionCostCards + " gift cards.  Do you want to continue?";
            Popup.Show("Special Request", popupBody, "No", "Yes", null, OnPurchaseCommissionClientRequest);
        }
        else {
            string message = "You do not have enough Gift Cards to do this request.\nIt costs " + comissionCostCards + " Gift Cards.";
            MarketController mc = App.Controller.MarketController;
            mc.ShowGetMorePopup(MarketController.GetMoreType.GiftCards, message);
        }
    }

    void OnPurchaseCommissionClientRequest() {
        MarketController mc = App.Controller.MarketController;
        GameBalance gb = AppModel.Instance.GameBalance;
        int comissionCostCards = gb.CommissionCost;
        // The panel is closed and the wizard started only if the gift-card purchase succeeds;
        // otherwise the panel stays open.
        if (mc.PurchaseWithGiftCards(comissionCostCards, string.Empty)) {
            _currentCommissionClientRequest.PaidFor = true;
            App.Controller.DesignWizard.Start_ChooseClothesModel(_currentCommissionClientRequest);
            CurrentPanel.Destroy();
            CurrentPanel = null;
        }
    }

    void ViewThisPackClicked(CommissionClientRequest request) {
        MarketController mc = App.Controller.MarketController;
        mc.ShowPackageListToPurchase(request.SpecificDesign.Package, OnPackageWithMaterialSelectedOrPurchased);
    }

    void OnPackageWithMaterialSelectedOrPurchased(Fashion.Package package) {
    }

    void OnAnnaAsked() {
        Debug.LogError("not implemented");
    }

    void OnGoalCompleted(Goal goal) {
        // Glows only while the studio is the current screen.
        if (App.UI.ScreensManager.GetCurrentScreen().ScreenID == ScreenID) {
            _leftPanel.StartGlow();
        }
    }

    void OnGoalCollected() {
        // Stops the glow only once no completed goal is left to collect.
        if (!AppModel.Instance.GoalsManager.IsAnyGoalComplete) {
            _leftPanel.StopGlow();
        }
    }

    private void OnClientClicked(ClientThumb clientThumb) {
        _currentClientThumb = clientThumb;
        Client c = _currentClientThumb.Client;
        // Met and active clients open a profile, and met clients who are away get a vacation
        // notice. Unmet clients are offered a meeting for coins once the player's level reaches
        // LevelUnlocked, and for gift cards before that. Both offers lead to OnBuyClient.
        if (c.Met) {
            if (c.Active) {
                App.Controller.AudioController.PlaySound(SoundCode.PageSwipe);
                ShowClientProfilePanel(c);
            }
            else {
                string message = c.Name + " is away on vacation sharing your design with the world! She'll be back soon with new ideas for more pieces by her favorite designer.";
                Popup.ShowWarning("Vacation", message, string.Empty, null, true);
            }
        }
        else if (AppModel.Instance.PlayerProgress.Level >= c.LevelUnlocked) {
            string popupText = "Would you like to spend " + c.UnlockCost + " coins\nto set up a meeting with this client?";
            Popup.Show("Meet Client?", popupText, "No", "Yes", null, OnBuyClient);
        }
        else {
            string popupText = "Would you like to spend " + AppModel.Instance.GameBalance.cardCostToUnlockClient + " Gift\nCards to set up a meeting with \nthis client?";
            Popup.Show("Unlock Client?", popupText, "No", "Yes", null, OnBuyClient);
        }
    }

    private void OnContactListButton(Button button) {
        App.Controller.AudioController.PlaySound(SoundCode.PageSwipe);
        // Pressing the contact list button again while its panel is open closes it.
        if (CurrentPanel is ContactListPanel) {
            CurrentPanel = null;
        }
        else {
            ShowContactListPanel();
        }
    }

    private void OnBonusTasksButton(Button button) {
        App.Controller.AudioController.PlaySound(SoundCode.PageSwipe);

        if (CurrentPanel is BonusTasksPanel) {
            CurrentPanel = null;
        }
        else {
            ShowBonusTasksPanel();
        }
    }

    private void OnDesignScreenButton(Button button) {
        App.Controller.DesignWizard.Start_ChooseClothesModel(null);
    }

    private void OnBuyClient() {
        MarketController shop = App.Controller.MarketController;
        // Does nothing more when TryPurchaseClientMet fails.
        if (!shop.TryPurchaseClientMet(_currentClientThumb.Client)) {
            return;
        }

        Client c = _currentClientThumb.Client;

        // Runs after the introduction popup closes. It opens the profile, and raises the
        // meet-second-client event when exactly two active met clients exist.
        Action nextAction = delegate { ShowClientProfilePanel(c);
            int metClientsCount = AppModel.Instance.ClientsManager.GetActiveMetClients().Count;
            if (metClientsCount == 2) {
                AppModel.Instance.ClientsManager.SendOnMeetSecondClientEvent();
            }
        };

        Popup.ShowClientPopup(AppModel.Instance.DialogueManager.GetClientIntroduction(c), c.FaceImageName, nextAction);
        // The thumb and left panel refresh right away, before the introduction popup closes.
        _currentClientThumb.Refresh();
        _leftPanel.Refresh();
    }

    private void LeftPanelRequestClicked(ClientRequest request) {
        // Requests opened from the left panel close directly on back instead of stepping through
        // the profile.
        _shouldStackPanelsOnBack = false;
        ShowClientRequestPanel(request);
    }

    protected override bool OnBack() {
        if (_shouldStackPanelsOnBack) {
            // Back is ignored while a flip animation is playing.
            if (_flipper.IsAnimating) {
                return false;
            }

            if (CurrentPanel is ClientRequestPanelBase) {
                Client c = ((ClientRequestPanelBase)CurrentPanel).Request.RequestingClient;
                ShowClientProfilePanel(c);
            }
            else if (CurrentPanel is AllClientsProfilesPanel) {
                ShowContactListPanel();
            }
            else {
                CurrentPanel = null;
            }
        }
        else {
            CurrentPanel = null;
        }

        return false;
    }

    public override void OnPreFocus() {
        base.OnPreFocus();

        _leftPanel.Refresh();
        // Passes pre-focus on to an open panel.
        if (_currentPanel != null)
        {
            _currentPanel.OnPreFocus();
        }

    }

    protected override void OnFocus() {
        base.OnFocus();

        RefreshState();
    }

    public override void OnLostFocus() {
        _wasPrefocused = false;
        Button.SetChildrenOffScreen(this);

        // Renderers stay visible while a popup screen is shown.
        if (App.UI.ScreensManager.PopupScreen == null)
        {
            gameObject.SetAllRenderersVisibility(false);
        }
    }
    #endregion
}
