/*
 * Wires up the options screen. Awake copies the audio on/off state into the sound toggle. Start
 * sets the screen identity, then hooks the rate, restore-purchase, support and games-link buttons
 * and the toggle to their handlers. Each handler forwards to the app controller, the purchase
 * controller or the audio manager.
 */
using UnityEngine;

public class OptionsScreen : GenericScreen
{
    [SerializeField]
    private Button _rateGameButton;

    [SerializeField]
    private Button _restorePurchaseButton;

    [SerializeField]
    private Button _supportButton;

    [SerializeField]
    private Button _gamesByCALVAVEX;

    [SerializeField]
    private Toggle _soundToggle;

    public OptionsScreen()
    {
    }

    #region Unity

    protected override void Awake()
    {
        base.Awake();
        // Set here, before Start attaches the StateChanged handler, so the handler is not yet
        // attached when the initial value is assigned.
        _soundToggle.IsOn = AppModel.Instance.AudioManager.IsOn;
    }

    public override void Start()
    {
        ScreenID = "OptionsScreen";
        setScreenName(ScreenNames.OPTIONS_SCREEN);
        SetShowGoods(false);
        SetShowExp(false);
        base.Start();

        _rateGameButton.onClick += OnRateGame;
        _restorePurchaseButton.onClick += OnRestorePurchase;
        _supportButton.onClick += OnSupport;
        _gamesByCALVAVEX.onClick += OnGamesByCALVAVEX;
        _soundToggle.StateChanged += OnSoundToggleStateChanded;
    }

    #endregion

    #region Handlers

    private void OnGamesByCALVAVEX(Button obj)
    {
        App.Controller.GamesByCALVAVEXOpenLink();
    }

    private void OnSupport(Button obj)
    {
        App.Controller.SendToSupport();
    }

    private void OnRestorePurchase(Button obj)
    {
        InAppPurchaseController.RestoreTransactions();
    }

    private void OnRateGame(Button obj)
    {
        App.Controller.RateApplication();
    }

    private void OnSoundToggleStateChanded(bool isOn)
    {
        // Writes straight back to the audio manager, keeping it and the toggle in step.
        AppModel.Instance.AudioManager.IsOn = isOn;
    }

    #endregion
}
