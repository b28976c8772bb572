/*
 * Runs the scratch-to-win bonus. While the component is enabled, Update shows the countdown from
 * the bonus rewards manager and opens the game once epoch time passes LastShowTime plus 14400.
 * Show fetches the rewards and scratch count, waits out any screen transition, opens the scratch
 * screen, and disables the component. Finishing leads to a You Won screen, and closing that grants
 * the revealed rewards, restarts the manager's cycle, re-enables the component and raises
 * Complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class ScratchToWinController : MonoBehaviour
{
	public event Action Complete;

	private IEnumerable<ScratchReward> _rewards;
	private int _scratchCount;

	private void Awake()
	{
	}

	/// <summary>
	/// While a popup is open Show returns false and the component stays enabled, so the opening is
	/// retried next frame.
	/// </summary>
	private void Update()
	{
		if (!AppModel.Instance.BonusRewardsManager.CanRun)
			return;

		double nextRun = AppModel.Instance.BonusRewardsManager.LastShowTime + 14400;
		double timeToNextRun = AppModel.Instance.BonusRewardsManager.TimeToNextRun;
		App.UI.MainGuiManager.SetRemainingScratchTime(timeToNextRun);
		// The timer animation plays only during the last 3 before the next run.
		if (timeToNextRun > 0 && timeToNextRun <= 3)
		{
			App.UI.MainGuiManager.PlayTimerAnimation(true);
		}
		if (TimeHelper.epochTime > nextRun)
		{
			App.UI.MainGuiManager.PlayTimerAnimation(false);
			Show();
		}
	}

	/// <summary>
	/// A zero count means a fresh run that fetches the count and rewards; it returns false when
	/// there are none. A nonzero count means an extra scratch on the same rewards. Example: 3
	/// becomes 4.
	/// </summary>
	public bool Show()
	{
		//check for open dialog
		if (App.UI.ScreensManager.PopupScreen != null)
			return false;

		if (_scratchCount == 0)
		{
			_scratchCount = AppModel.Instance.BonusRewardsManager.GetRewardsCount();
			if (_scratchCount > 0)
			{
				_rewards = AppModel.Instance.BonusRewardsManager.GetRewards();
				if(_rewards == null)
				{
					Debug.LogError("No rewards generated!");
					_scratchCount = 0;
					return false;
				}
				_rewards.ForEach(r=> { print(r); }, false);
			}
			else
				return false;
		}
		else
			_scratchCount++;
		StartCoroutine(ShowScratchAndWinScreenCoroutine());
		// Keeps Update from reopening the game every frame until OnFinish re-enables it.
		enabled = false;
		return true;
	}

	private IEnumerator ShowScratchAndWinScreenCoroutine()
	{
		while (App.UI.ScreensManager.IsBetweenScreens)
			yield return null;

		ScratchToWinScreen screen = (ScratchToWinScreen)App.UI.ScreensManager.CreateScreenPopup("Scratch And Win Screen");
		screen.gameObject.SetActive(true);
		screen.Finished += OnScratchToWinScreenFinished;
		screen.Init(_rewards, _scratchCount);
	}

	private void OnScratchToWinScreenFinished()
	{
		var bonusRewardsManager = AppModel.Instance.BonusRewardsManager;
		bonusRewardsManager.EndCycle();

		YouWonScreen youWon = (YouWonScreen)App.UI.ScreensManager.CreateScreenPopup("You Won Screen");
		youWon.Finished += OnFinish;
		// Only revealed rewards are listed as won.
		youWon.Init(_rewards.Where(r => r.IsRevealed));
	}

	/// <summary>
	/// Reward types not listed in the switch grant nothing. Clearing both fields makes the next
	/// Show fetch new rewards.
	/// </summary>
	private void OnFinish()
	{
		var playerProgress = AppModel.Instance.PlayerProgress;
		foreach (var reward in _rewards)
		{
			if (!reward.IsRevealed)
				continue;
			switch(reward.RewardType)
			{
				case ScratchRewardType.GrandPrizeCash:
				case ScratchRewardType.Cash:
					playerProgress.AddCash(reward.Amount);
					break;
				case ScratchRewardType.GrandPrizeGiftCards:
				case ScratchRewardType.GiftCards:
					playerProgress.AddGiftCards(reward.Amount);
					break;
				case ScratchRewardType.SP:
					playerProgress.AddExperience(reward.Amount);
					break;
				case ScratchRewardType.GrandPrizeDesign:
					reward.Design.UnlockAndActivate(false);
					break;
			}
		}

		_rewards = null;
		_scratchCount = 0;

		var bonusRewardsMngr = AppModel.Instance.BonusRewardsManager;
		bonusRewardsMngr.StartCycle();
		bonusRewardsMngr.ResetBonusScratchRewardCount();
		bonusRewardsMngr.GenerateRewards(true);

		enabled = true;

		if (Complete != null)
			Complete();
	}

	/// <summary>
	/// Paying GiftCardsToScratchAgain buys one extra scratch; without enough cards the market popup
	/// opens instead.
	/// </summary>
	private void OnTryAgain()
	{
		var playerProgress = AppModel.Instance.PlayerProgress;
		if (playerProgress.GiftCards >= GameBalance.GiftCardsToScratchAgain)
		{
			Popup.Show("Try again?",
			           string.Format("Do you want to spend {0} Gift Cards to try one more scratch?", GameBalance.GiftCardsToScratchAgain),
			           "No", "Yes",
			           null,
			           () =>
				           {
					           playerProgress.SpendGiftCards(GameBalance.GiftCardsToScratchAgain);
					           OneMoreScratch();
				           });
		}
		else
			App.Controller.MarketController.ShowGetMorePopup(MarketController.GetMoreType.GiftCards, string.Format("You need {0} Gift Cards to do this.", GameBalance.GiftCardsToScratchAgain));
	}

	private void OneMoreScratch()
	{
		// The current popup is closed first because Show refuses while any popup is open.
		App.UI.ScreensManager.DestroyScreenPopup();
		Show();
	}
}
