/*
 * Goal advanced by one each time the static TipSystemController.OnTipPurchased event fires, with
 * singular or plural text by Quantity.
 */
using UnityEngine;

public class TipGoal : Goal {
	
	public override string Description {
		get {
			
			string desc = string.Empty;
			if (Quantity == 1)
			{
				desc = "Buy a tip from Anna.";
			}
			else
			{
				desc = "Buy " + Quantity + " tips from Anna!";
			}
			return desc;	
		}
	}
	
	public override void Subscribe()
	{
		TipSystemController.OnTipPurchased += TestTipGoalForComplete;
	}
	
	public override void Unsubscribe()
	{
		TipSystemController.OnTipPurchased -= TestTipGoalForComplete;
	}
	
	public void TestTipGoalForComplete()
	{
		TestForComplete(1);
	}
}
