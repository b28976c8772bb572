/// <summary>
/// Goal completed by a single level-up; completion is driven by the PlayerProgress onLevelUp event.
/// </summary>
public class LevelUpGoal : Goal
{
	public override string Description {
		get { return "Earn enough style points to level up."; }
	}

	public override void Subscribe()
	{
		AppModel.Instance.PlayerProgress.onLevelUp += TestLevelUpGoalForComplete;
	}

	public override void Unsubscribe()
	{
		AppModel.Instance.PlayerProgress.onLevelUp -= TestLevelUpGoalForComplete;
	}
	
	public void TestLevelUpGoalForComplete()
	{
		TestForComplete(1);
	}

	public override bool PreconditionsMetForCreation()
	{
		if (!base.PreconditionsMetForCreation())
		{
			return false;
		}
		// Once Level reaches the length of ExpToLevelUp there is no next level to earn, so the
		// goal is never offered.
		if(AppModel.Instance.PlayerProgress.Level >= AppModel.Instance.GameBalance.ExpToLevelUp.Length)
		{
			return false;
		}
		return true;
	}

	public override bool PreconditionsMetForRandomization()
	{
		PlayerProgress progress = AppModel.Instance.PlayerProgress;
		GameBalance balance = AppModel.Instance.GameBalance;
		if(progress.Level >= balance.ExpToLevelUp.Length)
		{
			return false;
		}
		
		int expToLevelUp         = balance.ExpToLevelUp[progress.Level - 1];
		int expEarnedInLevel     = progress.GetCurrentLevelExpirience();
		// Share of the current level's per-level amount already earned, from 0.0 at its start
		// towards 1.0 at the level-up; e.g. 80 of a 100-point level gives 0.8.
		double fractionCompleted = (double)expEarnedInLevel / (double)expToLevelUp;
		
		// A threshold of 1.0 or more could never pass, since the level is gained on reaching it, so
		// it is reset to 0.0, which always passes.
		if (_fractionCompletedRequiredForRandomization >= 1.0)
		{
			_fractionCompletedRequiredForRandomization = 0.0;
		}
		return fractionCompleted >= _fractionCompletedRequiredForRandomization;
	}

	public override void SetupRandomElements()
	{
		Quantity = 1;
	}
}
