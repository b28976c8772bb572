/*
 * Goal to earn a number of experience points, counted from PlayerProgress.ExperienceEarned; a
 * random copy sets its target from the best experience reward among current client requests.
 */
using UnityEngine;
using System.Collections.ObjectModel;

public class StylePointsGoal : Goal {


	public override string Description {
		get {
			string desc = string.Empty;
			if (Quantity == 1)
			{
				desc = "Earn a Style Point!";
			}
			else
			{
				desc = "Earn " + Quantity + " Style Points!";
			}
			return desc;
		}
	}
	
	public override void Subscribe()
	{
		AppModel.Instance.PlayerProgress.ExperienceEarned += TestStylePointsGoalForComplete;
	}
	
	public override void Unsubscribe()
	{
		AppModel.Instance.PlayerProgress.ExperienceEarned -= TestStylePointsGoalForComplete;
	}
	
	public void TestStylePointsGoalForComplete( int exp )
	{
		// Progress is capped at Quantity: with 45 of 50 done, gaining 12 gives 50, and Complete is
		// called directly.
		QuantityCompleted = Mathf.Min(QuantityCompleted + exp, Quantity);
		if (QuantityCompleted >= Quantity)
		{
			Complete();
		}
	}

	public override void SetupRandomElements()
	{
		ReadOnlyCollection<ClientRequest> requests = AppModel.Instance.ClientsManager.GetRequests();
		int requestToUseXPReward = 0;
		foreach (ClientRequest request in requests)
		{
			int reward = request.XPReward;
			if (reward > requestToUseXPReward)
			{
				requestToUseXPReward = reward;
			}
		}
		// With rewards of 5 and 8 the target is 80; with no requests it is 0.
		int quantity = requestToUseXPReward * 10;
		_primaryTag = "Style Points";
		Quantity = quantity;
	
	}

	public override bool PreconditionsMetForRandomization()
	{
		PlayerProgress progress = AppModel.Instance.PlayerProgress;
		GameBalance balance = AppModel.Instance.GameBalance;
		if(progress.Level >= balance.ExpToLevelUp.Length)
		{
			return false;
		}
		
		int expToLevelUp         = balance.ExpToLevelUp[progress.Level];
		int expToLastLevelUp     = balance.ExpToLevelUp[progress.Level - 1];
		// With 100 at Level - 1, 300 at Level and Experience 180, this gives (300 - 180) / (300 -
		// 100) = 0.6, under 0.8, so the goal may be picked.
		double fractionLeftToEarn = (double)(expToLevelUp - progress.Experience) / (double)(expToLevelUp - expToLastLevelUp);
		
		double required = 0.8;
		return fractionLeftToEarn < required;
	}
}
