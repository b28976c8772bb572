/// <summary>
/// Goal that counts met clients: each ClientsManager.OnMeetClient event adds one through
/// TestForComplete, and the text switches between singular and plural by Quantity. It can only be
/// created when the base checks pass and at least Quantity of the current clients are still unmet.
/// </summary>
public class MeetClientGoal : Goal
{
	public override string Description
	{
		get {
			string desc = string.Empty;
			if (Quantity == 1)
			{
				desc = "Meet a client!";
			}
			else
			{
				desc = "Meet " + Quantity + " clients!";
			}
			return desc;
		}
	}

	public override void Subscribe() {
		AppModel.Instance.ClientsManager.OnMeetClient += TestMeetClientGoalForComplete;
	}
	
	public override void Unsubscribe() {
		AppModel.Instance.ClientsManager.OnMeetClient -= TestMeetClientGoalForComplete;
	}
	
	public void TestMeetClientGoalForComplete()
	{
		TestForComplete(1);
	}

	public override bool PreconditionsMetForCreation()
	{
		if (!base.PreconditionsMetForCreation())
		{
			return false;
		}
		int notMetCount = 0;
		foreach (Client client in AppModel.Instance.ClientsManager.GetClients())
		{
			if (!client.Met)
			{
				++notMetCount;
			}
		}
		if (notMetCount >= Quantity)
		{
			return true;
		}
		return false;
	}
}
