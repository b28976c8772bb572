/*
 * Goal counting gift-card rushes, where _primaryTag picks the event: sale rushes or new client
 * requests. Any other tag is replaced with the sale kind on first use.
 */
using UnityEngine;

public class RushGoal : Goal {

	public override string Description {
		
		get {
			
			string desc = string.Empty;
			if (_primaryTag.Equals("Design Challenge"))
			{
				if (Quantity == 1)
				{
					desc = "Spend Gift Cards to get a new Client Request!";
				}
				else
				{
					desc = "Spend Gift Cards to get " + Quantity + " new Client Requests!";
				}
			}
			else if (_primaryTag.Equals("Sale"))
			{
				if (Quantity == 1)
				{
					desc = "Spend Gift Cards to rush " + Quantity + " sale!";
				}
				else
				{
					desc = "Spend Gift Cards to rush " + Quantity + " sales!";
				}
			}
			else
			{
				// Resetting the tag before the recursive call ends the recursion, since the next
				// pass matches the sale branch.
				_primaryTag = "Sale";
				return Description;
			}
			return desc;		}
	}
	
	public override void Subscribe()
	{
		if (_primaryTag.Equals("Sale"))
		{
			SaleWizard.OnRushPurchase += TestRushGoalForComplete;
		}
		else if (_primaryTag.Equals("Design Challenge"))
		{
			AppModel.Instance.ClientsManager.OnRequestPurchased += TestRushGoalForComplete;
		}
		else
		{
			_primaryTag = "Sale";
			Subscribe();
		}
	}
	
	/// <summary>
	/// An unknown tag detaches nothing, so the tag must not change between Subscribe and
	/// Unsubscribe or the handler stays attached.
	/// </summary>
	public override void Unsubscribe()
	{
		if (_primaryTag.Equals("Sale"))
		{
			SaleWizard.OnRushPurchase -= TestRushGoalForComplete;
		}
		else if (_primaryTag.Equals("Design Challenge"))
		{
			AppModel.Instance.ClientsManager.OnRequestPurchased -= TestRushGoalForComplete;
		}
	}
	
	public void TestRushGoalForComplete()
	{
		TestForComplete(1);
	}
	
}
