/*
 * Shows the popup listing won scratch rewards. Init sets the header at once and starts a coroutine
 * that spawns one reward item per reward. Each item goes to a pivot chosen by how many rewards
 * there are, with a delay between items and a sound after the last. The continue button, wired in
 * Awake, destroys the popup through the screens manager and then raises Finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class YouWonScreen : GenericScreenBase
{
    public event Action Finished;

    [SerializeField]
    private exSpriteFont _headerLabel;
    [SerializeField]
    private Button _continueButton;
    [SerializeField]
    private float _rewardAppearDelay = 0.6f;
    [SerializeField]
    private Transform _onePrizePivot;
    [SerializeField]
    private Transform[] _twoPrizesPivots;
    [SerializeField]
    private Transform[] _threePrizesPivots;
    [SerializeField]
    private Transform[] _fourPrizesPivots;
    [SerializeField]
    private YouWonScreenRewardItem _rewardItemPrefab;

    public override float ZPosition {
        get { return -80; }
    }
    
    private void Awake()
    {
        _continueButton.onClick += ContinueButton_Click;
    }

    public void Init(IEnumerable<ScratchReward> rewards)
    {
        // The rewards are enumerated here and again in the coroutine, so the sequence must yield
        // the same items each time. StartCoroutine runs the coroutine up to its first wait, so the
        // first item exists before the header is set.
        StartCoroutine(InitCoroutine(rewards));

        if (rewards.Any(r => r.IsGrand))
        {
            _headerLabel.text = "The Grand Prize!";
        }
        else
        {
            // Example: three ordinary rewards give the header "3 Prizes!".
            int count = rewards.Count();
            _headerLabel.text = count == 1 ? 
                "1 Prize!" : 
                count + " Prizes!";
        }
    }

    private IEnumerator InitCoroutine(IEnumerable<ScratchReward> rewards)
    {
        // Pivot sets exist for one to four rewards, and each array must hold at least as many
        // pivots as rewards. Zero rewards skip the loop and just play the sound; five or more log
        // an error and end the coroutine without the sound. The delay also follows the last item,
        // so with three rewards at 0.6 seconds the sound plays about 1.8 seconds in.
        var count = rewards.Count();
        int i = 0;
        foreach (var r in rewards)
        {
            var reward = Spawner.Instantiate(_rewardItemPrefab);

            Transform pivot;
            switch (count)
            {
                case 1:
                    pivot = _onePrizePivot;
                    break;
                case 2:
                    pivot = _twoPrizesPivots[i];
                    break;
                case 3:
                    pivot = _threePrizesPivots[i];
                    break;
                case 4:
                    pivot = _fourPrizesPivots[i];
                    break;
                default:
                    Debug.LogError("ooops here");
                    yield break;
            }

            reward.Init(r, pivot);

            i++;
            yield return new WaitForSeconds(_rewardAppearDelay);
        }
        App.Controller.AudioController.PlaySound(SoundCode.StartupApplication);
    }

    void ContinueButton_Click(Button obj)
    {
        App.UI.ScreensManager.DestroyScreenPopup();
        if (Finished != null)
        {
            Finished();
        }
    }
}
