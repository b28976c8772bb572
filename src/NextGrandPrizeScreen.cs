/*
 * Shows the upcoming grand prize and a countdown to the next run. Start asks the bonus rewards
 * manager for the grand prize and, by its type, shows a coin stack, a gift-card stack or a dressed
 * rack, along with a matching footer. Update rewrites the timer every frame.
 */
using System;
using UnityEngine;

public class NextGrandPrizeScreen : GenericScreen
{
    [SerializeField]
    private RackView _rackViewPrefab;

    [SerializeField]
    private Transform _rackPivot;

    [SerializeField]
    private exSpriteFont _timerLabel;

    [SerializeField]
    private exSpriteFont _footerLabel;

    [SerializeField]
    private GameObject _coinsStack, _gcStack;

    public NextGrandPrizeScreen()
    {
    }

    public override void Start()
    {
        ScreenID = "NextGrandPrizeScreen";
        setScreenName(ScreenNames.NEXT_GRAND_PRIZE_SCREEN);
        SetShowGoods(false);
        SetShowExp(false);
        var probableReward = AppModel.Instance.BonusRewardsManager.GetGrandPrize();

        switch (probableReward.RewardType)
        {
            case ScratchRewardType.GrandPrizeCash:
                _coinsStack.SetActive(true);
                _footerLabel.text = "Win Lots Of Coins!";
                break;
            case ScratchRewardType.GrandPrizeGiftCards:
                _gcStack.SetActive(true);
                _footerLabel.text = "Win Lots Of Gift Cards!";
                break;
            case ScratchRewardType.GrandPrizeDesign:
                // Design prizes get a rack instance placed at the pivot's origin and dressed in
                // the prize design.
                var rackView = (RackView) Instantiate(_rackViewPrefab);
                rackView.transform.parent = _rackPivot;
                rackView.transform.localPosition = Vector3.zero;
                rackView.Dress(probableReward.Design);
                _footerLabel.text = "Win " + probableReward.Design.Name;
                break;
            // Any other reward type leaves the prize area empty and only logs an error.
            default:
                Debug.LogError("Invalid grand reward type: " + probableReward.RewardType);
                break;
        }
        base.Start();
    }

    public override void OnPreFocus()
    {
        App.UI.MainGuiManager.ShowTimer();
        _wasPrefocused = true;
    }

    private void Update()
    {
        // Only the hours, minutes and seconds parts are shown, so 3725 seconds reads 01:02:05 and
        // whole days are not included.
        var ts = TimeSpan.FromSeconds(AppModel.Instance.BonusRewardsManager.TimeToNextRun);
        _timerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
    }

    protected override void OnDestroy()
    {
        // Asks Unity to unload assets that are no longer referenced now that the screen is gone.
        Resources.UnloadUnusedAssets();
    }
}
