/// <summary>
/// Goal advanced by one through TestForComplete each time the client request system reports a
/// completed premium request; Subscribe and Unsubscribe attach and detach that handler, and the
/// text pluralizes on Quantity.
/// </summary>
public class PremiumCommissionGoal : Goal {
	public override string Description {
		get {
			string desc = string.Empty;
			if (Quantity == 1)
			{
				desc = "Complete a Special Order!";
			}
			else
			{
				desc = "Complete " + Quantity + "  Special Orders!";
			}
			return desc;		}
	}
	public override void Subscribe()
	{
		AppModel.Instance.ClientRequestSystem.onPremiumClientRequestCompleted += TestPremiumCommissionGoalForComplete;
	}
	
	public override void Unsubscribe()
	{
		AppModel.Instance.ClientRequestSystem.onPremiumClientRequestCompleted -= TestPremiumCommissionGoalForComplete;
	}
	
	public void TestPremiumCommissionGoalForComplete()
	{
		TestForComplete(1);
	}
}
