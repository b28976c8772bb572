/*
 * Shows a client's farewell screen with either a coin reward or a final-reward design, and pays
 * the request's rewards once the player leaves. Init stores the request and fills the screen. With
 * no final design it shows the coin amount. Otherwise it dresses a rack in the design and unlocks
 * it at once. Both buttons navigate away and subscribe AddRewards to the screens manager's focus
 * event, so experience and cash are added when the next screen takes focus.
 */
using UnityEngine;


public class AllTastesDiscoveredScreen : GenericScreen
{

    [SerializeField]
    private Button _studioButton;

    [SerializeField]
    private Button _boutiqueButton;

    [SerializeField]
    private RackView _rackPrefab;

    [SerializeField]
    private Transform _rackPivot;

    [SerializeField]
    private exSprite _characterPhoto;

    [SerializeField]
    private GameObject _cashReward;
    
    [SerializeField]
    private exSpriteFont _cashRewardText;

    [SerializeField]
    private exSpriteFont _clientFarewellText;

    private ClientRequest _request;
	/// <summary>
	/// Set only on the coin branch of Init; it stays 0 when a design is the reward, so AddRewards
	/// then pays just the request's own cash.
	/// </summary>
	private int _finalRewardCash;
    
	
    public override void Start()
    {
        base.Start();

        App.Controller.AudioController.PlaySound(SoundCode.StartupApplication);

        ScreenID = "AllTastesDiscoveredScreen";
        setScreenName(ScreenNames.ALL_TASTES_DISCOVERED_SCREEN);

        _studioButton.onClick += _studioButton_onClick;
        _boutiqueButton.onClick += _boutiqueButton_onClick;
    }

    public void Init(ClientRequest clientRequest)
    {
        _request = clientRequest;
        // Check to see if they unlocked a cash reward or a last piece reward here
        if (clientRequest.RequestingClient.FinalRewardDesign == null)
        {
            _cashReward.SetActive(true);
            _cashRewardText.text = string.Format("{0} Coins", clientRequest.RequestingClient.FinalRewardCash);
			_finalRewardCash = clientRequest.RequestingClient.FinalRewardCash;
        }
        else
        {
            _cashReward.SetActive(false);

            // The design reward is unlocked here in Init, as soon as the screen is filled, not
            // when rewards are paid.
            RackView rack = (RackView)Instantiate(_rackPrefab);
            rack.SetParent(_rackPivot, true);
            rack.Dress(clientRequest.RequestingClient.FinalRewardDesign);
            clientRequest.RequestingClient.FinalRewardDesign.UnlockAndActivate(false);
        }
        //Set final reward stuff
        _characterPhoto.SetSprite((exAtlas)Resources.Load("Clients"), clientRequest.RequestingClient.FaceImageName);
        
        _clientFarewellText.SetWrappedText(AppModel.Instance.DialogueManager.CreateThanksAllTraits(clientRequest.RequestingClient), 500);
    }

    private void _boutiqueButton_onClick(Button obj)
    {
        App.UI.MainGuiManager.ShowScreenByIndex(2);
        App.UI.ScreensManager.HideContentScreenToLeftAndDestroy();
        // Rewards are paid once the next screen takes focus, after this screen is gone; a second
        // tap does not subscribe them twice.
        App.UI.ScreensManager.ScreenFocused -= AddRewards;
        App.UI.ScreensManager.ScreenFocused += AddRewards;
    }

    private void _studioButton_onClick(Button obj)
    {
        // BackScreen(false) goes back a screen without the boutique branch's destroy call; both
        // buttons then defer the payout in the same way.
        App.UI.ScreensManager.BackScreen(false);
        App.UI.ScreensManager.ScreenFocused -= AddRewards;
        App.UI.ScreensManager.ScreenFocused += AddRewards;
    }

    private void AddRewards(GenericScreenBase screen)
    {
        // Unsubscribes first, so rewards are paid only on the first focus event after a button
        // tap, even when the request is missing.
        App.UI.ScreensManager.ScreenFocused -= AddRewards;

        if (_request == null)
        {
            Debug.LogWarning("Request is null. No rewards");
            return;
        }

        PlayerProgress progress = AppModel.Instance.PlayerProgress;
        progress.AddExperience(_request.XPReward);
        // Example: CashReward 100 with a final cash reward of 50 adds 150 coins; with a design
        // reward it adds 100.
        progress.AddCash(_request.CashReward + _finalRewardCash);
    }
}
