/*
 * Shows one client's profile page: name, description, quote, portrait, a row of taste checkboxes
 * and a row of request buttons placed on fixed pivots. Init must run before Start, which reads
 * Client. Each pivot holds either one of the client's sorted requests or, once the requests run
 * out, a Gift Card button for buying another request; buying one rebuilds the row and raises
 * Refreshed. Clicks are ignored while IsOnScreen is false, open requests are passed on through
 * RequestClicked, and completed ones show a message instead. Slide animations fade a gray
 * background between transparent and its authored opacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClientProfilePanel : GenericPanel {
    [SerializeField]
    private exSpriteFont _clientNameLabel;
    [SerializeField]
    private exSpriteFont _clientDescriptionLabel;
    [SerializeField]
    private exSpriteFont _clientQuoteLabel;
    [SerializeField]
    private exSprite _clientPortrait;
    [SerializeField]
    private Transform[] _requestsPivots;
    [SerializeField]
    private Button _noRequestPrefab;
    [SerializeField]
    private Button _facebookClientRequestPrefab;
    [SerializeField]
    private Button _giftCardRequestPrefab;
    [SerializeField]
    private Button _premiumRequestPrefab;
    [SerializeField]
    private Button _openClientRequestPrefab;
    [SerializeField]
    private ReadOnlyCheckbox[] _tastesCheckBoxes;
    [SerializeField]
    private GameObject _background;
    [SerializeField]
    private exSprite _grayBG;
    /// <summary>
    /// Every button currently on the pivots; RefreshRequests destroys them and empties the list
    /// before rebuilding.
    /// </summary>
    private readonly List<Button> _requestButtons = new List<Button>();
    /// <summary>
    /// Set by the first RegularRequest button created and never reset, so only that one button
    /// receives the tutorial tag.
    /// </summary>
    private bool _firstRegularRequestTaggedForTutorial;
    /// <summary>
    /// The alpha the gray background has in the prefab, captured in Awake before any fade changes
    /// it.
    /// </summary>
    private float _grayBGVisibleOpacity;

    public event Action<ClientRequest> RequestClicked;

    public event Action<ClientProfilePanel> Refreshed;

    public Client Client { get; private set; }

    public bool IsOnScreen { get; set; }

    public override string Name {
        // Pages are not addressed by name; reading Name throws.
        get { throw new InvalidOperationException(); }
    }

    public void Init(Client client, bool isOpenedFromDesignScreen = false) {
        Client = client;
        // From the design screen the request row is not built and the background is shown;
        // otherwise the background is hidden.
        if (!isOpenedFromDesignScreen) {
            RefreshRequests();
        }
        _background.SetActive(isOpenedFromDesignScreen);
        FillTastes();
    }

    public void Hide() {
        Vector3 to = transform.position;
        // Moves the page right until its x equals the screen width, over half a second.
        to.x = MainCamera.Instance.ScreenRect.width;
        Tween.MyTween.AddTranslationTween(transform, to, EasingType.CubicInOut, 0.5f);
    }

    protected override void Awake() {
        base.Awake();

        PositionToScreenCenter();
        IsOnScreen = true;
        _grayBGVisibleOpacity = _grayBG.color.a;
    }

    private void Start() {
        // set name
        Contract.NotNull(Client);

        _clientNameLabel.text = Client.Name;

        // set description
        _clientDescriptionLabel.text = Client.Description ?? "no description here";
        // A null description or quote falls back to placeholder text; the quote wraps at width
        // 400.
        _clientQuoteLabel.SetWrappedText(Client.Quote ?? "for world peace", 400);

        //set client image
        _clientPortrait.SetSprite(Resources.Load<exAtlas>("Clients"), Client.FaceImageName);
    }

    private void FillTastes() {
        var tastes = Client.GetTastes();
        List<ClientTaste> tastesSorted = new List<ClientTaste>(tastes.Count);
        tastes.ForEach(item => tastesSorted.Add(item));
        // OrderBy is stable and false sorts before true, so tastes with a purchased tip move to
        // the front and keep their order; e.g. [A no tip, B tip, C no tip] becomes [B, A, C].
        tastesSorted = tastesSorted.OrderBy(t => !t.TipPurchased).ToList();
        int tastesFilled = 0;
        // Expects no more tastes than checkboxes; sorted taste i fills checkbox i.
        for (; tastesFilled < tastes.Count; tastesFilled++) {
            ClientTaste clientTaste = tastesSorted[tastesFilled];
            var checkBox = _tastesCheckBoxes[tastesFilled];
            // Revealed shows the name ticked; a bought tip without reveal shows the name unticked;
            // otherwise "???" is shown unticked.
            if (clientTaste.Revealed) {
                checkBox.text = clientTaste.TasteTrait.Name;
                checkBox.IsChecked = true;
            } else {
                if (clientTaste.TipPurchased) {
                    checkBox.text = clientTaste.TasteTrait.Name;
                } else {
                    checkBox.text = "???";
                }
                checkBox.IsChecked = false;
            }
        }

        // Leftover checkboxes are destroyed rather than hidden.
        for (; tastesFilled < _tastesCheckBoxes.Length; tastesFilled++) {
            Destroy(_tastesCheckBoxes[tastesFilled].gameObject);
        }
    }

    private void RefreshRequests() {
        // clear
        _requestButtons.ForEach(b => b.Destroy());
        _requestButtons.Clear();

        // fill
        var requests = Client.GetRequests().ToList();
        // The order comes from ClientRequest's own comparison.
        requests.Sort();
        int i = 0;
        // Expects no more requests than pivots; request i goes on pivot i.
        for (i = 0; i < requests.Count; i++) {
            ClientRequest request = requests[i];
            Transform pivot = _requestsPivots[i];
            CreateRequestButton(request, pivot);
        }

        // fill empty grounds for Premium requests
        for (; i < _requestsPivots.Length; i++) {
            // E.g. with three pivots and one request, pivot 0 gets the request button and pivots 1
            // and 2 get Gift Card buttons.
            Transform pivot = _requestsPivots[i];
            CreateCommissionRequestButton(pivot);
        }

        // AllClientsProfilesPanel listens here to rebuild its clip planes around the new buttons.
        if (Refreshed != null) {
            Refreshed(this);
        }
    }

    private void CreateCommissionRequestButton(Transform pivot) {
        // Tag is left unset, and Request_Clicked reads a null Tag as this purchase slot.
        Button button = (Button)GameObject.Instantiate(_giftCardRequestPrefab);
        _requestButtons.Add(button);
        button.SetParent(pivot, true);
        button.transform.localPosition = Vector3.zero;
        button.onClick += Request_Clicked;
    }

    private void CreateRequestButton(ClientRequest request, Transform pivot) {
        Button requestButtonPrefab = GetRequestGameObject(request);

        Button button = (Button)GameObject.Instantiate(requestButtonPrefab);
        _requestButtons.Add(button);
        button.onClick += Request_Clicked;
        button.Tag = request;
        button.SetParent(pivot, true);
        button.transform.localPosition = Vector3.zero;

        if (!_firstRegularRequestTaggedForTutorial
            && request.RequestType == ClientRequest.ClientRequestType.RegularRequest) {
            _firstRegularRequestTaggedForTutorial = true;
            button.ButtonTag = ButtonTag.Rolodex_FirstRequest;
        }
    }

    private Button GetRequestGameObject(ClientRequest request) {
        // Completed is checked first, so a completed request of any kind gets the no-request
        // button.
        if (request.Completed) {
            return _noRequestPrefab;
        }
        if (request is CommissionClientRequest) {
            return _premiumRequestPrefab;
        }
        if (request is CommissionFBClientRequest) {
            return _facebookClientRequestPrefab;
        }
        return _openClientRequestPrefab;
    }

    private void Request_Clicked(Button button) {
        // Pages that are off screen in the slider ignore clicks;
        // AllClientsProfilesPanel.CompleteSlide sets this flag.
        if (!IsOnScreen) {
            return;
        }

        ClientRequest request = (ClientRequest) button.Tag;

        // premium request button clicked
        if (request == null) {
            int giftCards = AppModel.Instance.GameBalance.PremiumRequestCost;
            Popup.Show("Special Request",
                "Do you want to use " + giftCards + " Gift Cards to get another request from this client?",
                "No", "Yes",
                null,
                BuyPremiumRequestCallback);
            return;
        }

        // Completed requests show a message and are not passed on.
        if (request.Completed) {
            App.Controller.ClientsController.ShowChoosedCompletedRequestMessage();
            return;
        }

        if (RequestClicked != null) {
            RequestClicked(request);
        }
    }

    private void BuyPremiumRequestCallback() {
        // The cost is read again here, not carried over from the prompt.
        int giftCards = AppModel.Instance.GameBalance.PremiumRequestCost;
        ClientRequest request = App.Controller.MarketController.PurchaseRequestWithGiftCards(giftCards, Client);
        // A null request means no purchase took place, so the row is left as it is.
        if (request == null) {
            return;
        }

        RefreshRequests();
    }

    protected override void OnSlideAppearStart(float animationTime) {
        base.OnSlideAppearStart(animationTime);
        // Fades the gray background in from 0 to its captured alpha over the slide time; hiding
        // runs the same fade in reverse.
        Tween.MyTween.AddFloatTween(GrayBGOpacityChange, EasingType.Linear, animationTime, 0f, _grayBGVisibleOpacity);
    }

    protected override void OnSlideHideStart(float animationTime) {
        base.OnSlideHideStart(animationTime);

        Tween.MyTween.AddFloatTween(GrayBGOpacityChange, EasingType.Linear, animationTime, _grayBGVisibleOpacity, 0);
    }

    private void GrayBGOpacityChange(float value) {
        Color color = _grayBG.color;
        color.a = value;
        _grayBG.color = color;
    }

    private void OnDestroy() {
        if (Destroyed != null) {
            Destroyed();
        }
    }

    /// <summary>
    /// Raised from OnDestroy; it is a public field rather than an event, so any holder can also
    /// assign or invoke it.
    /// </summary>
    public Action Destroyed;
}
