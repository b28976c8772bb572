/*
 * Counts completed client requests once per distinct client. Each completion event adds the
 * client's name to the comma-joined _secondaryTags list and counts one toward the goal only when
 * that name is new.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClientRequestForUniqueClientsGoal : Goal
{
    public override string Description
    {
        get
        {
            string result = string.Empty;

			if (this.Quantity == 1)
			{
				result = "Complete a client request";
			}
			else
			{
				result = "Complete client requests from " + this.Quantity + " different clients.";
			}

            return result;
        }
    }

    public override void Subscribe()
    {
        AppModel.Instance.ClientRequestSystem.onClientRequestCompleted += TestForClientRequestForUniqueClientsGoalComplete;
    }

    public override void Unsubscribe()
    {
        AppModel.Instance.ClientRequestSystem.onClientRequestCompleted -= TestForClientRequestForUniqueClientsGoalComplete;
    }

    public void TestForClientRequestForUniqueClientsGoalComplete(ClientRequest clientRequest)
	{
        
			string name = clientRequest.RequestingClient.Name;

			// A client with an empty name is logged and ignored, so it never adds progress.
			if (name.Length == 0)
			{
            Debug.LogError("An invalid client name was passed to parseForUniqueClientCheck");
				return;
			}

			// A null list means no clients are recorded yet, so the first name starts the string
			// without a leading comma.
			List<string> list = GetSecondaryTagsArray();

        if (list != null)
			{
            if (!list.Contains(name))
				{
                _secondaryTags = _secondaryTags + "," + name;
                    TestForComplete(1);
				}
			}
			else
			{
            _secondaryTags = name;
                TestForComplete(1);
			}
			return;
	}
}
