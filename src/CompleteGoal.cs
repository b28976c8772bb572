/*
 * Covers three goal kinds chosen by _primaryTag: completing client requests, revealing any client
 * tastes, or revealing every taste of the one client named in _secondaryTags. The tag selects both
 * the description and the manager event that Subscribe and Unsubscribe attach to. Both calls must
 * therefore see the same tag so that the same handler is removed. Randomizing can rewrite the tag
 * itself, falling back to client requests when no suitable client exists.
 */
using UnityEngine;

public class CompleteGoal : Goal
{
    public override string Description
    {
        get
        {
            string result = string.Empty;
            // Any unknown tag logs an error and yields an empty description.
            if (_primaryTag.Equals("Client Request"))
            {
                if (this.Quantity == 1)
                {
                    result = string.Format("Complete {0} client request.", this.Quantity);
                }
                else
                {
                    result = string.Format("Complete {0} client requests.", this.Quantity);
                }
            }
            else if (_primaryTag.Equals("Client Taste"))
            {
                if (this.Quantity == 1)
                {
                    result = string.Format("Do client requests to discover {0} taste.", this.Quantity);
                }
                else
                {
                    result = string.Format("Do client requests to discover {0} tastes.", this.Quantity);
                }
            }
            else if (_primaryTag.Equals("All Client Tastes"))
            {
                result = string.Format("Discover all of {0}'s tastes.", _secondaryTags);
            }
            else
            {
                Debug.LogError("Wrong Primary Tag!");
            }

            return result;
        }
    }

    public override void Subscribe()
    {
        if (_primaryTag.Equals("Client Request"))
        {
            AppModel.Instance.ClientRequestSystem.onClientRequestCompleted += TestClientRequestCompleteGoalForComplete;
        }
        else if(_primaryTag.Equals("Client Taste"))
        {
            AppModel.Instance.ClientsManager.OnClientTasteRevealed += TestClientTasteCompleteGoalForComplete;
        }
        else
        {
            // Every tag other than the first two, including "All Client Tastes", attaches the
            // all-tastes handler.
            AppModel.Instance.ClientsManager.OnClientTasteRevealed += ParseForAllTastesFound;
        }
    }

    public override void Unsubscribe()
    {
        if (_primaryTag.Equals("Client Request"))
        {
            AppModel.Instance.ClientRequestSystem.onClientRequestCompleted -= TestClientRequestCompleteGoalForComplete;
        }
        else if (_primaryTag.Equals("Client Taste"))
        {
            AppModel.Instance.ClientsManager.OnClientTasteRevealed -= TestClientTasteCompleteGoalForComplete;
        }
        else
        {
            AppModel.Instance.ClientsManager.OnClientTasteRevealed -= ParseForAllTastesFound;
        }
    }

    private void TestClientRequestCompleteGoalForComplete(ClientRequest clientRequest)
    {
        Debug.Log("TestClientRequestCompleteGoalForComplete = " + _primaryTag);
        this.TestForComplete(1);
    }

    private void TestClientTasteCompleteGoalForComplete(Client client, ClientTaste taste)
    {
        Debug.Log("TestClientTasteCompleteGoalForComplete = " + _primaryTag);
        this.TestForComplete(1);
    }

    private void ParseForAllTastesFound(Client client, ClientTaste taste)
    {
        Debug.Log("ParseForAllTastesFound = " + _primaryTag);
        // Only reveals for the target client matter. The goal counts one only when that reveal
        // leaves none of the client's tastes hidden.
        if (client.Name.Equals(_secondaryTags))
        {
            bool allTastesRevealed = true;
            foreach (ClientTaste clientTaste in client.GetTastes())
            {
                if (!clientTaste.Revealed)
                {
                    allTastesRevealed = false;
                    break;
                }
            }
            if (allTastesRevealed)
            {
                this.TestForComplete(1);
            }
        }
    }

    public override void SetupRandomElements()
    {
        if (_primaryTag.Equals("Client Request"))
        {
            // With int arguments, Random.Range excludes the upper bound, so randQuantity is 0, 1
            // or 2. A 0 lowers the quantity by one but not below 1, a 1 raises it by one, and a 2
            // leaves it unchanged. A quantity of 3 thus becomes 2, 4 or 3.
            int randQuantity = Random.Range(0, 3);
            if (randQuantity == 0)
            {
                if (Quantity > 1)
                {
                    Quantity--;
                }
            }
            else if (randQuantity == 1)
            {
				Quantity = Quantity + 1;
            }
        }
        else if (_primaryTag.Equals("Client Taste") || _primaryTag.Equals("All Client Tastes"))
        {
            var clientsManager = AppModel.Instance.ClientsManager;
            var activeMetClients = clientsManager.GetActiveMetClients();

            Client client = null;
            int unrevealedTastes = 0;

            foreach (Client activeMetClient in activeMetClients)
            {
                var clientTastes = activeMetClient.GetTastes();

                // The count restarts for each client. The last client in the list with two or
                // three hidden tastes is the one kept, since later matches replace earlier ones.
                unrevealedTastes = 0;
                foreach (var taste in clientTastes)
                {
                    if (!taste.Revealed)
                    {
                        unrevealedTastes++;
                    }
                }

                if (unrevealedTastes == 2 || unrevealedTastes == 3)
                {
                    client = activeMetClient;
                }
            }
            if (client != null)
            {
                // Even when the tag was "Client Taste", a match turns the goal into an all-tastes
                // goal for that client with a quantity of 1.
                Quantity = 1;
                _primaryTag = "All Client Tastes";
                _secondaryTags = client.Name;
            }
            else
            {
                // The tag is switched before recursing so that the recursive call takes the client
                // request branch and stops there.
                _primaryTag = "Client Request";
                SetupRandomElements();
            }
        }
        else
        {
            _primaryTag = "Client Request";
            SetupRandomElements();
        }
    }
}
