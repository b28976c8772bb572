/*
 * Shows a popup saying when new client requests arrive. The wording depends on whether the player
 * has reached the first scratch level. The countdown comes from the bonus-rewards timer in
 * seconds.
 */
using System;

using Fashion;

using UnityEngine;

public class ClientsController
{
	public ClientsController()
	{
	}

	public void ShowChoosedCompletedRequestMessage()
	{
		var progress = AppModel.Instance.PlayerProgress;
		var balance = AppModel.Instance.GameBalance;

		// At or above the scratch level, requests also come on a timer, so the remaining time is
		// shown.
		if (progress.Level >= balance.FirstScratchLevel)
		{
			TimeSpan t = TimeSpan.FromSeconds(AppModel.Instance.BonusRewardsManager.TimeToNextRun);
			// Hours include whole days: 90000 s (25 h) shows as "25:00:00".
			string formattedTime = string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);

			Popup.ShowWarning("Come back soon!",
			                  "You will receive new requests when you level up or in " + formattedTime + " .",
			                  string.Empty, null, true);
		}
		else
		{
			Popup.ShowWarning("Keep Playing!",
			                  "You will receive new requests when you reach the next level.",
			                  string.Empty, null, true);
		}
	}
}
