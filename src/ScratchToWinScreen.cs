/*
 * Scratch card popup with five rewards, of which the player may scratch a set number. Init stores
 * the rewards, sets the top label and creates one ScratchButton per reward at the matching pivot.
 * Once the allowed number of scratches has started, the other buttons are disabled, and once that
 * many rewards are revealed, the continue button appears. Continue closes the popup, plays a sound
 * and raises Finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ex2D.Detail;
using UnityEngine;

public class ScratchToWinScreen : GenericScreenBase
{
    #region Serialize

    [SerializeField]
    private ScratchButton _rewardPrefab;

    [SerializeField]
    private Transform[] _rewardPivots;

    [SerializeField]
    private exSpriteFont _topLabel;

    [SerializeField]
    private Button _continueButton;

    #endregion

    /// <summary>
    /// Number of bags the player may scratch, from 1 to 5.
    /// </summary>
    private int _scratchCount;

    private readonly List<ScratchButton> _scratchButtons = new List<ScratchButton>();
    private readonly List<ScratchReward> _rewards = new List<ScratchReward>();

    public ScratchToWinScreen()
    {
    }

    #region Unity

    public event Action Finished;

    public override float ZPosition
    {
        get { return -80; }
    }

    private void Start()
    {
        _continueButton.Hide();
        _continueButton.onClick += ContinueButton_Click;
    }

    #endregion

    public void Init(IEnumerable<ScratchReward> rewards, int scratchCount)
    {
        // Requires 1 to 5 scratches and exactly five rewards; _rewardPivots needs at least as many
        // entries as there are rewards.
        Contract.Assert(scratchCount > 0 && scratchCount <= 5);
        Contract.Assert(rewards.Count() == 5);

        _rewards.AddRange(rewards);

        if (scratchCount == 1)
        {
            _topLabel.text = "SCRATCH 1 BAG TO WIN!";
        }
        else
        {
            _topLabel.text = string.Format("SCRATCH {0} BAGS TO WIN!", scratchCount);
        }
        InstantiateButtons();

        _scratchCount = scratchCount;
    }

    private void InstantiateButtons()
    {
        for (var i = 0; i < _rewards.Count; i++)
        {
            var pivot = _rewardPivots[i];
            var instatiatedreward = (ScratchButton) Instantiate(_rewardPrefab);
            instatiatedreward.SetParent(pivot);

            _scratchButtons.Add(instatiatedreward);
            instatiatedreward.ScratchStarted += Reward_ScratchStarted;
            instatiatedreward.Scratched += Reward_Scratched;
            instatiatedreward.Reward = _rewards[i];
        }
    }

    private void Finish()
    {
        _continueButton.ShowAndEnable();
    }

    #region Handlers

    private void Reward_ScratchStarted(ScratchButton sender)
    {
        // With a count of 2, the second started scratch disables the three untouched buttons.
        if (_scratchButtons.Count(s => s.IsScratchStarted) == _scratchCount)
        {
            foreach (var button in _scratchButtons)
            {
                if (!button.IsScratchStarted)
                {
                    button.IsEnabled = false;
                }
            }
        }
    }

    private void Reward_Scratched(ScratchButton sender)
    {
        // Continue appears when the number of revealed rewards reaches the allowed count.
        if (_rewards.Count(r => r.IsRevealed) == _scratchCount)
        {
            Finish();
        }
    }

    private void ContinueButton_Click(Button sender)
    {
        App.UI.ScreensManager.DestroyScreenPopup();
        App.Controller.AudioController.PlaySound(SoundCode.PageSwipe);
        // Finished is raised after the popup is destroyed and the sound is played.
        if (Finished != null)
        {
            Finished.Invoke();
        }
    }

    #endregion
}
