/// <summary>
/// Goal counting boutique floor purchases: each call of the static Elevator.FloorPurchased event
/// adds one through TestForComplete, and the text pluralizes on Quantity. Creation requires the
/// base checks to pass and at least Quantity boutique floors that are still locked.
/// </summary>
public class PurchaseBoutiqueFloorGoal : Goal {
	public override string Description {
		
		get {
			string desc = string.Empty;
			if (Quantity == 1)
			{
				desc = "Purchase a new boutique floor!";
			}
			else
			{
				desc = "Purchase " + Quantity + " new boutique floors!";
			}
			return desc;		}
	}
	
	public override void Subscribe() {
		Elevator.FloorPurchased += TestPurchaseBoutiqueFloorGoalForComplete;
	}
	
	public override void Unsubscribe() {
		Elevator.FloorPurchased -= TestPurchaseBoutiqueFloorGoalForComplete;
	}
	
	public void TestPurchaseBoutiqueFloorGoalForComplete()
	{
		TestForComplete(1);
	}

	public override bool PreconditionsMetForCreation()
	{
		if (!base.PreconditionsMetForCreation())
		{
			return false;
		}
		int lockedCount = 0;
		foreach (BoutiqueFloor floor in AppModel.Instance.Boutique.boutiqueFloors)
		{
			if (!floor.Unlocked)
			{
				++lockedCount;
			}
		}
		if (lockedCount >= Quantity)
		{
			return true;
		}
		return false;
	}
}
