/*
 * Shows the outcome of a client request once the player's design is done. Awake takes the current
 * request from the design wizard, tells the request system the user is done and fills the form.
 * The form holds goal checkboxes, newly revealed client tastes, a thank-you message, the XP and
 * cash reward labels, the client photo and a rack dressed in the design. Start disables the main
 * GUI and hooks up the buttons, and the rewards are granted on the next screen focus event.
 * OnDestroy turns the main GUI back on.
 */
using System.Collections.Generic;
using Fashion;
using UnityEngine;
using Random = UnityEngine.Random;

public class RequestResolutionScreen : GenericScreen
{
    #region Serialize

    [SerializeField]
    private Button _boutiqueButton;

    [SerializeField]
    private exSprite _characterPhoto;

    [SerializeField]
    private ReadOnlyCheckbox _checkBoxPrefab;

    [SerializeField]
    private Transform _checkboxGroup;

    [SerializeField]
    private Transform _checkboxHiddenGroup;

    [SerializeField]
    private exSpriteFont _clientMessageLabel;

    [SerializeField]
    private exSpriteFont _coinsLabel;
    /// <summary>
    /// Request taken from the design wizard; FillForm reads its traits, so it must be set before
    /// FillForm runs.
    /// </summary>
    private ClientRequest _currentClientRequest;

    [SerializeField]
    private Transform _rackPivot;

    [SerializeField]
    private RackView _rackPrefab;

    [SerializeField]
    private exSpriteFont _spLabel;

    [SerializeField]
    private Button _studioButton;

    [SerializeField]
    private Button _continueButton;

    [SerializeField]
    private Button _viewThisPackButton;

    [SerializeField]
    private GameObject coins;

    [SerializeField]
    private GameObject sp;

    #endregion

    /// <summary>
    /// Request passed to FillForm; used by the pack button and by AddRewards.
    /// </summary>
    private ClientRequest _request;

    public RequestResolutionScreen()
    {
    }

    #region Unity

    protected override void Awake()
    {
        base.Awake();
        setCleared(true);
        // Found by object name, replacing whatever was assigned in the inspector.
        _characterPhoto = GameObject.Find("character photo").GetComponent<exSprite>();

        var designWizard = App.Controller.DesignWizard;
        _currentClientRequest = designWizard.GetCurrentClientRequest();

        var requestSystem = AppModel.Instance.ClientRequestSystem;
        requestSystem.UserDone();

        FillForm(_currentClientRequest);
    }

    public override void Start()
    {
        base.Start();

        App.UI.MainGuiManager.IsActive = false;

        ScreenID = "RequestResolutionScreen";
        setScreenName(ScreenNames.REQUEST_RESOLUTION_SCREEN);

        _studioButton.onClick += OnStudioButtonClick;
        _boutiqueButton.onClick += OnBoutiqueButtonClick;
        _continueButton.onClick += OnContinueButtonClick;
        _viewThisPackButton.onClick += OnViewThisPackButtonClick;

        // AddRewards unsubscribes itself, so rewards are granted once, on the first focus event
        // after Start.
        App.UI.ScreensManager.ScreenFocused += AddRewards;
    }

    private void OnViewThisPackButtonClick(Button obj)
    {
        // The cast holds because FillForm shows this button only for commission requests.
        var commissionClientRequest = (CommissionClientRequest) _request;
        var marketController = App.Controller.MarketController;
        marketController.ShowPackageListToPurchase(commissionClientRequest.SpecificDesign.Package,
            OnPackageWithMaterialSelectedOrPurchased, null);
    }

    private void OnPackageWithMaterialSelectedOrPurchased(Package package)
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_characterPhoto != null)
        {
            // Destroys the material on the photo's renderer along with the screen; skipped if the
            // photo was not found.
            Destroy(_characterPhoto.renderer.material);
        }
        App.UI.MainGuiManager.IsActive = true;
    }

    #endregion

    public void FillForm(ClientRequest request)
    {
        _request = request;
        var tempList = new List<Trait>();
        var goalNames = new List<string>();

        // Commission requests have a single goal, the named design, and show the pack button only
        // while its package is not purchased.
        if (_request is CommissionClientRequest)
        {
            var commission = (CommissionClientRequest) _request;
            var package = commission.SpecificDesign.Package;
            if (!package.IsPurchased)
            {
                _viewThisPackButton.ShowAndEnable();
            }
            else
            {
                _viewThisPackButton.Hide();
            }
            goalNames.Add(commission.SpecificDesign.Name);
        }
        else
        {
            _viewThisPackButton.Hide();
            // Other requests list primary traits first, then non-primary ones; these come from
            // _currentClientRequest, not from the parameter.
            var d_traits = _currentClientRequest.GetPrimaryTraits();
            var d_nonPrimaryTraits = _currentClientRequest.GetNonPrimaryDesignTraits();
            tempList.AddRange(d_traits);
            tempList.AddRange(d_nonPrimaryTraits);
            foreach (var trait in tempList)
            {
                goalNames.Add(trait.Name);
            }
        }

        var i = 0;
        foreach (var goal in goalNames)
        {
            CreateGoalCheckBox(_checkboxGroup, i, goal);
            i++;
        }


        var requestSystem = AppModel.Instance.ClientRequestSystem;
        var tastesMatched = requestSystem.GetNewTastesMatched(request);

        // Each newly matched taste is marked revealed, reported to the clients manager and listed
        // in the hidden-tastes group.
        if (tastesMatched != null && tastesMatched.Count > 0)
        {
            SetWithHiddenTastes(true);

            var list = new List<string>();
            foreach (var taste in tastesMatched)
            {
                taste.Revealed = true;
                var cm = AppModel.Instance.ClientsManager;
                cm.ClientTasteRevealed(request.RequestingClient, taste);
                list.Add(taste.TasteTrait.Name);
            }

            // Hidden-taste checkboxes restart numbering at 0 because they sit in their own group.
            i = 0;
            foreach (var goal in list)
            {
                CreateGoalCheckBox(_checkboxHiddenGroup, i, goal);
                i++;
            }
        }
        else
        {
            SetWithHiddenTastes(false);
        }
        // When every taste is matched and the final prize is pending, the flag is cleared so this
        // happens once, and only the continue button is offered.
        if (request.RequestingClient.IsAllTastesMatched() && request.RequestingClient.NeedsToShowFinalPrize)
        {
            request.RequestingClient.NeedsToShowFinalPrize = false;
            _continueButton.ShowAndEnable();
            _studioButton.Hide();
            _boutiqueButton.Hide();
        }
        else
        {
            _continueButton.Hide();
            _studioButton.ShowAndEnable();
            _boutiqueButton.ShowAndEnable();
        }

        var thanks = string.Empty;
        var dialogueManager = AppModel.Instance.DialogueManager;
        if (tastesMatched != null && tastesMatched.Count > 0)
        {
            // The thanks refers to one randomly picked new taste, or to the design itself when no
            // taste was revealed.
            var index = Random.Range(0, tastesMatched.Count);
            var ctaste = tastesMatched[index];
            thanks = dialogueManager.CreateThanks(request.RequestingClient, ctaste.TasteTrait);
        }
        else
        {
            thanks = dialogueManager.CreateThanks(request.RequestingClient, request.GetCurrentDesign());
        }

        _clientMessageLabel.text = Utilities.WrappedText(thanks, 500, _clientMessageLabel);
        _spLabel.text = string.Format("+{0}", request.XPReward);
        _coinsLabel.text = string.Format("+{0}", request.CashReward);

        _characterPhoto.SetSprite((exAtlas) Resources.Load("Clients"), request.RequestingClient.FaceImageName);

        ShowMannequin(request.GetCurrentDesign());
    }

    private void ShowMannequin(DesignedClothesItem design)
    {
        var rv = (RackView) Instantiate(_rackPrefab);
        rv.SetParent(_rackPivot);
        rv.Dress(design);
    }

    private void SetWithHiddenTastes(bool withHiddenTastes)
    {
        var hiddenTastes = GameObject.Find("hidden tastes");
        var pinkDitos = GameObject.Find("pink dots");

        // If either object is missing, nothing is toggled or moved.
        if (null == hiddenTastes || null == pinkDitos)
        {
            //this stupid thing can be null!
            return;
        }

        hiddenTastes.SetActive(withHiddenTastes);
        pinkDitos.SetActive(withHiddenTastes);

        //normalization
        var coinsPos = coins.transform.position;
        var spPos = sp.transform.position;
        var coinsSPDelta = coinsPos.y - spPos.y;
        if (!withHiddenTastes)
        {
            // Without hidden tastes, the XP row moves halfway toward the hidden group and the
            // coins row keeps its offset: with group y 0, XP y -100 and coins y -60, XP moves to
            // -50 and coins to -10.
            spPos.y = _checkboxHiddenGroup.transform.position.y
                      + (spPos.y - _checkboxHiddenGroup.transform.position.y)/2;
            coinsPos.y = spPos.y + coinsSPDelta;
        }
        coins.transform.position = coinsPos;
        sp.transform.position = spPos;
    }

    private void CreateGoalCheckBox(Transform checkBoxGroup, int k, string goal)
    {
        var mcb = (ReadOnlyCheckbox) Instantiate(_checkBoxPrefab);
        mcb.text = goal;
        // Every goal is shown as already met.
        mcb.IsChecked = true;
        mcb.transform.parent = checkBoxGroup;
        // Stacks rows downward by checkbox height: with height 30, index 2 sits at y -60.
        mcb.transform.localPosition = new Vector3(1, -k*mcb.height, 0);
    }

    #region Handlers

    private void OnBoutiqueButtonClick(Button button)
    {
        // Switches the main GUI to screen index 2, then hides this screen to the left and destroys
        // it.
        App.UI.MainGuiManager.ShowScreenByIndex(2);
        App.UI.ScreensManager.HideContentScreenToLeftAndDestroy();
    }

    private void OnStudioButtonClick(Button button)
    {
        App.UI.ScreensManager.BackScreen(false);
    }

    private void OnContinueButtonClick(Button button)
    {
        var allTastesScreen =
            (AllTastesDiscoveredScreen) App.UI.ScreensManager.CreateScreen("AllTastesDiscoveredScreen");
        // Hands the same request over to the all-tastes screen.
        allTastesScreen.Init(_currentClientRequest);
    }

    private void AddRewards(GenericScreenBase screen)
    {
        App.UI.ScreensManager.ScreenFocused -= AddRewards;
        // With no request, nothing is granted.
        if (_request == null)
        {
            Debug.LogWarning("Request is null. No rewards");
            return;
        }

        var progress = AppModel.Instance.PlayerProgress;
        progress.AddExperience(_request.XPReward);
        progress.AddCash(_request.CashReward);
    }

    #endregion
}
