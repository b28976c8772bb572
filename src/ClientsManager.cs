/*
 * Keeps the game's clients and the shared pool of their requests, and decides when clients unlock,
 * leave, and receive new requests. Clients are created from plist data by
 * ParseClientsFloorsFromPlist, which has to run before Deserialize, because Deserialize only
 * updates clients already in the list. Each request is held both in _requests and in its client's
 * own list, and AddRequest and RemoveRequest change both together. RefreshNewClientRequests clears
 * finished requests and hands out new ones. Events tell listeners about meetings, purchases,
 * revealed tastes and departures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClientsManager : IPlistSerializable
{
	/// <summary>
	/// Cap checked only by RefreshNewClientRequests when it picks clients for new requests;
	/// MeetClient and PurchaseClientRequest add a request without checking it.
	/// </summary>
	static int MAX_REQUESTS_PER_CLIENT = 3;

	protected List<Client> _clients                  = new List< Client >();
	/// <summary>
	/// Holds the same requests as the clients' own lists put together, so every add or remove has
	/// to touch both places.
	/// </summary>
	protected List< ClientRequest > _requests        = new List< ClientRequest >();
	
	// events
	public event Action	OnMeetClient;
	public event Action	OnMeetSecondClient;
	public event Action OnMeetClientForGC;
	public event Action< Client, ClientTaste > OnClientTasteRevealed;
	public event Action< Client > ClientWentToVacation;
	public event Action OnRequestPurchased;

	/// <summary>
	/// Nothing in this class raises OnMeetSecondClient, so the caller decides when a second meeting
	/// has happened.
	/// </summary>
	public void SendOnMeetSecondClientEvent()
	{
		if ( OnMeetSecondClient != null )
		{
			OnMeetSecondClient();
		}
	}
	
	/// <summary>
	/// Saves only the per-client data under "clients"; Deserialize rebuilds _requests from each
	/// client's restored requests.
	/// </summary>
	public Dictionary< string, object > Serialize()
	{
		var clients = new List< object >();
		foreach ( var client in _clients )
		{
			clients.Add( client.Serialize() );
		}
		var requests = new List< object >();
		foreach ( var request in _requests )
		{
			requests.Add( request.Serialize() );
		}
		
		var data = new Dictionary< string, object >
		{
			{ "clients", clients }
		};
		return data;
	}
	
	/// <summary>
	/// Matches each saved entry to an already loaded client by "Identifier", and logs and skips
	/// entries with no match. Requests are appended to _requests without clearing it first.
	/// </summary>
	public void Deserialize( Dictionary< string, object > data )
	{
		var clients = (List< object >)data[ "clients" ];
		foreach ( Dictionary< string, object > clientData in clients )
		{
			var client = _clients.Find( ( Client c ) => { return c.Identifier == (string)clientData[ "Identifier" ]; } );
			if ( client == null )
			{
				Debug.LogWarning( "Client not found. Identifier - " + (string)clientData[ "Identifier" ] );
				continue;
			}
			client.Deserialize( clientData );
			_requests.AddRange( client.GetRequests() );
		}
	}
	
	protected void AddRequest( ClientRequest request, Client client )
	{
		_requests.Add( request );
		client.AddRequest( request );
	}
	
	void RemoveRequest( ClientRequest request )
	{
		_requests.Remove( request );
		var clients = GetClients();
		foreach ( var client in clients )
		{
			var clientRequests = client.GetEditableRequests();
			if ( clientRequests.Contains( request ) )
			{
				clientRequests.Remove( request );
			}
		}
	}
	
	public System.Collections.ObjectModel.ReadOnlyCollection< ClientRequest > GetRequests()
	{
		return _requests.AsReadOnly();
	}
	
	/// <summary>
	/// Builds a new list on each call, so the result is a snapshot; RefreshNewClientRequests relies
	/// on this to call RemoveRequest while it loops over the result.
	/// </summary>
	public System.Collections.ObjectModel.ReadOnlyCollection< ClientRequest > GetCompletedNotInProgressRequests()
	{
		List<ClientRequest> completedNotInProgress = new List<ClientRequest>();
		foreach(ClientRequest r in _requests)
		{
			if(r.Completed && !r.InProgress)
			{
				completedNotInProgress.Add(r);
			}
		}
		return completedNotInProgress.AsReadOnly();
	}
	
	public System.Collections.ObjectModel.ReadOnlyCollection< Client > GetClients()
	{
		return _clients.AsReadOnly();
	}
	
	/// <summary>
	/// Returns a new list, so callers can reorder or trim it without changing _clients; the Client
	/// objects themselves are shared. With onlyShowInRolodex set, clients whose ShowInRolodex is
	/// false are skipped.
	/// </summary>
	public List< Client > GetEditableClients(bool onlyShowInRolodex = false)
	{
		List<Client> clients = new List< Client >();
		foreach ( Client client in _clients )
		{
			if (onlyShowInRolodex && !client.ShowInRolodex) continue;
			
			clients.Add( client );
		}
		return clients;
	}
	
	public List< Client > GetActiveClients()
	{
		return _clients.Where( client => client.Active ).ToList();
	}
	
	public List< Client > GetActiveMetClients()
	{
		return _clients.Where( client => client.Active && client.Met ).ToList();
	}
	
	/// <summary>
	/// Builds one entry per distinct client name: the active variant if there is one, else an
	/// activated one, else the variant with the lowest unlock level. Entries are ordered by that
	/// level, then by name, then by Order; the last sort is stable, so ties on Order keep the
	/// level and name order.
	/// </summary>
	public System.Collections.ObjectModel.ReadOnlyCollection< Client > GetClientsSortedForNotepad()
	{
		List< Client > listToSort = GetEditableClients(true);
		List <string> names = new List<string>();
		foreach( Client c in listToSort)
		{
			if (!names.Contains(c.Name))
				names.Add(c.Name);
		}
		
		List<Client> sameNamesClients = new List<Client>();
		// Keyed by the chosen variant, with the value being the lowest LevelUnlocked among all
		// variants of that name, which is not always the chosen variant's own level.
		Dictionary<Client, int> sortedPairs = new Dictionary<Client, int>();
		foreach(string n in names)
		{
			sameNamesClients.Clear();
			foreach(Client c in listToSort)
			{
				if (c.Name == n)
					sameNamesClients.Add(c);
			}
			
			Client curClient = null; // not active client
			int lowestForClient = Int32.MaxValue;
			foreach(Client c in sameNamesClients)
			{
				// Side effect: while the list is built, any variant with UnlockCost 0 is marked
				// Met.
				if (c.UnlockCost == 0)
					c.Met = true;
				
				// An active variant always takes the slot, even after an activated one, and a
				// later active variant replaces an earlier one. An activated variant is taken only
				// while no variant has been chosen yet.
				if (c.Active)
				{
					curClient = c;
				}
				else if (c.Activated && curClient == null) // inner client, shown only while no variant is active
				{
					curClient = c;
				}
				
				if (c.LevelUnlocked<lowestForClient)
					lowestForClient = c.LevelUnlocked;
			}
			// With no active or activated variant, the first variant at the lowest level is used;
			// for levels 5 and 3 that is the level-3 one.
			if (curClient != null)
				sortedPairs.Add(curClient, lowestForClient);
			else
				sortedPairs.Add( sameNamesClients.Find(client => client.LevelUnlocked == lowestForClient), lowestForClient);
		}
		
		
		List<KeyValuePair<Client, int>> tempList = sortedPairs.ToList();
		tempList.Sort((firstPair, nextPair) =>
		{
			Client firstClient = firstPair.Key;
		    Client secondClient = nextPair.Key;
			int firstLevel = firstPair.Value;
			int secondLevel = nextPair.Value;
			
			if (firstLevel != secondLevel)
			  return firstLevel.CompareTo(secondLevel);
			else
			{
				return firstClient.Name.CompareTo(secondClient.Name);
			}
			
		});
		
		
		List<Client> resultList = new List<Client>();
		foreach (var pair in tempList)
		{    
    		resultList.Add(pair.Key);
		}
				
		resultList = resultList.OrderBy(c => c.Order).ToList();
			
		return resultList.AsReadOnly();
	}
	
	protected void AddClient( Client client )
	{
		_clients.Add( client );
	}
	
	/// <summary>
	/// Returns every client with no filtering, the same as GetClients.
	/// </summary>
	public System.Collections.ObjectModel.ReadOnlyCollection< Client > GetClientWhichWeWorkWithNow()
	{
		return _clients.AsReadOnly();	
	}
	
	/// <summary>
	/// Appends one Client per plist dictionary without clearing _clients. Required keys are read by
	/// direct cast, so a missing key or a wrong type throws. Only quote, description and
	/// showInRolodex are optional. It returns true whenever it finishes.
	/// </summary>
	public bool ParseClientsFloorsFromPlist(List<object> clientFromPlist)
	{
		foreach(Dictionary<string, object> c in clientFromPlist)
		{
			Client client = new Client();
			
			client.DialoguePath = (string)c["dialoguePath"];
			client.Name = (string)c["name"];
			client.UnlockCost = (int)c["unlockCost"];
			client.Identifier = (string) c["identifier"];
			client.Order = (int)c["order"];
			if (c.ContainsKey("quote"))
				client.Quote = (string) c["quote"];
			if(c.ContainsKey("description"))
				client.Description = (string)c["description"];
			// The levelDisappears key has to be present, but its value may be null or an empty
			// string to get the default; otherwise Convert.ToInt32 accepts a number or a numeric
			// string.
			if (c["levelDisappears"] == null || c["levelDisappears"].Equals(string.Empty))
                client.LevelDisappears = 99999;
			else
				client.LevelDisappears = Convert.ToInt32(c["levelDisappears"]);
			
			client.LevelDisappearsIfAllKnown = (int)c["levelDisappearsIfAllKnown"];
			
			client.FaceImageName = (string)c["faceImagePath"];
			// Drops the extension so the stored face image name has no ".png".
			client.FaceImageName = client.FaceImageName.Replace( ".png", string.Empty );
			string bodyImagePath = (string)c["bodyImagePath"];
			// "x.png" becomes the resource path "Characters/x~ipad".
			client.BodyImage = new GenericImage( "Characters/" + bodyImagePath.Replace( ".png", "~ipad"), GenericImage.ImageSource.Resource, string.Empty );
			client.LevelUnlocked = (int)c["levelUnlocked"];
			if (c.ContainsKey("showInRolodex"))
				client.ShowInRolodex = (bool)c["showInRolodex"];
			else
				client.ShowInRolodex = true;
			
			client.FinalRewardCash = (int)c["finalRewardCash"];
			int value;
			// Read as a string; a value that doesn't parse as an int, such as "" or "abc", gives 0
			// gift cards.
			string rewardGiftCards = (string)c["finalRewardGiftCards"];
			if (int.TryParse(rewardGiftCards, out value))
			{
				client.FinalRewardGiftCards = value;
			}
			else
			{
				client.FinalRewardGiftCards = 0;
			}
			// Looks up the reward design and the tastes through AppModel's managers, so those
			// managers must already be loaded.
			client.FinalRewardDesign = AppModel.Instance.ClothesModelManager.GetModelByName( (string)c["finalRewardDesign"], false);
			
			List<object> tastes = (List<object>)c["tastes"];
			foreach(string taste in tastes)
			{
				client.AddTraitToTastes( AppModel.Instance.TraitsManager.GetTraitByName( taste, false ) );
			}		
			
			AddClient(client);
		}
		
		return true;
	}
	
	/// <summary>
	/// Creates and registers a request, then raises OnRequestPurchased.
	/// </summary>
	public ClientRequest PurchaseClientRequest(Client client)
	{
		ClientRequest request = CreateClientRequest(client);
		if ( request == null )
		{
			Debug.LogError( "Error at ClientsManager->PurchaseClientRequest" );
			return null;
		}
		if ( OnRequestPurchased != null )
		{
			OnRequestPurchased();
		}
		return request;
	}
	
	/// <summary>
	/// Marks the client met and active before creating the request. It then raises OnMeetClient,
	/// and also OnMeetClientForGC when purchasedForGC is true.
	/// </summary>
	public ClientRequest MeetClient(Client client, bool purchasedForGC = false)
	{
		client.Met = true;
		client.Active = true;
		ClientRequest clientRequest = CreateClientRequest(client);
		
		if ( OnMeetClient != null )
		{
			OnMeetClient();
		}
		if ( purchasedForGC && OnMeetClientForGC != null )
		{
			OnMeetClientForGC();
		}
		
		return clientRequest;
	}
	
	public ClientRequest CreateClientRequest(Client client)
	{
		// we will try a couple times to make a request that doesn't share the same design traits as other
		// requests already on this client
		ClientRequest clientRequest = new ClientRequest();
		// Re-runs SetupRequest on the same object up to 10 times. If every attempt matches an
		// existing request's design traits, the last attempt is kept anyway.
		for ( int i = 0; i < 10; i++ )
		{
			clientRequest.RequestingClient = client;
			clientRequest.SetupRequest();
			
			bool sameAsExisting = false;
			foreach ( var otherRequest in client.GetRequests() )
			{
				if ( otherRequest == null )
				{
					Debug.LogError( "Erro at ClientsManager->CreateClientRequest: existring request in null" );
				}
				// Compares design traits with Equals; existing entries that are null or have null
				// traits never count as matches.
				if ( otherRequest != null && otherRequest.GetDesignTraits() != null && clientRequest.GetDesignTraits().Equals( otherRequest.GetDesignTraits() ) )
				{
					sameAsExisting = true;
					break;
				}
			}
			
			if ( !sameAsExisting )
			{
				break;
			}
		}
		
		// The request is registered in both lists whether or not a distinct design was found.
		AddRequest( clientRequest, client );
		
		return clientRequest;
	}
	
	/// <summary>
	/// Keeps only commission requests whose InProgress and PaidFor both equal the given flags.
	/// </summary>
	private List<CommissionClientRequest> GetCommissionClientRequests(bool inProgess, bool paidFor)
	{
		List<CommissionClientRequest> requests = new List<CommissionClientRequest> ();
		foreach ( var request in this._requests )
		{
			if ( request is CommissionClientRequest )
			{
				CommissionClientRequest tempCr = (CommissionClientRequest)request;
				if (tempCr.InProgress == inProgess && tempCr.PaidFor == paidFor)
				{
					requests.Add(tempCr);
				}
			}
		}
		return requests;
	}
	
	
	public void RefreshNewClientRequests()
	{
		// Stays false below LevelBeforeCommissions, so no new commission is offered at those
		// levels.
		bool allCommissionRequestsComplete =  false;
		PlayerProgress playerProgress = AppModel.Instance.PlayerProgress;
		GameBalance gameBalance = AppModel.Instance.GameBalance;
		if ( playerProgress.Level >= gameBalance.LevelBeforeCommissions )
		{
			List<CommissionClientRequest> paidCommissionRequestsInProgess = GetCommissionClientRequests(true, true);
			// Set back to false if any paid, in-progress commission is not completed. If there are
			// no such commissions it stays true, which allows a fresh commission to be offered.
			allCommissionRequestsComplete = true;
			foreach(CommissionClientRequest commissionRequest in paidCommissionRequestsInProgess)
			{
				if(!commissionRequest.Completed)
				{
					allCommissionRequestsComplete = false;
				}
			}
			
			// Unpaid commissions that are not in progress are discarded on each refresh. The list
			// is a separate copy, so RemoveRequest does not disturb this loop.
			List<CommissionClientRequest> commissionRequestNotInProgessAndNotPaidFor = GetCommissionClientRequests(false, false);
			int noOfCommisionRequests = commissionRequestNotInProgessAndNotPaidFor.Count;
			for(int i = 0; i<noOfCommisionRequests; i++)
			{
				RemoveRequest(commissionRequestNotInProgessAndNotPaidFor[i]);
			}
		}
		
		// remove all completed requests that aren't involved in a sale
		System.Collections.ObjectModel.ReadOnlyCollection<ClientRequest> completedNotInProgress = GetCompletedNotInProgressRequests();
		// Completed requests that are not in progress are removed here, including those a client
		// was given when LockAndUnlockClients deactivated it.
		foreach(ClientRequest request in completedNotInProgress)
		{
			RemoveRequest(request);
		}
		
		completedNotInProgress = GetRequests();
		int requestsCount = completedNotInProgress.Count;
		// add new requests
		List<Client> clients = new List<Client>();
		List<Client> availableClientsToHaveRequests = GetActiveMetClients ();
		availableClientsToHaveRequests.ForEach(item => clients.Add(item) );
		
		int numberOfClients = clients.Count;
		
		List<Client> clientsWithServedRequests = new List<Client>();
		// organize clients in random order
		for ( int i = 0; i < numberOfClients; i++ )
		{
			// Draws clients at random without putting them back, so clientsWithServedRequests ends
			// up a shuffled subset of the active met clients that are below the cap.
			int randomClient = UnityEngine.Random.Range(0, clients.Count);
			Client currentClientWithRequest = clients[ randomClient ];
			if ( currentClientWithRequest.GetRequests().Count < MAX_REQUESTS_PER_CLIENT )
			{
				clientsWithServedRequests.Add(currentClientWithRequest);
			}
			clients.RemoveAt( randomClient );
			
		}
		
		// Free slots are MaxRequests minus the requests left after removal; for example, 6 minus 4
		// gives 2 new regular requests. A result of zero or less adds none.
		int availableClientsToHaveRequestsCount = AppModel.Instance.ClientRequestSystem.MaxRequests - requestsCount;
		int currentClient =  0;
		numberOfClients = clientsWithServedRequests.Count;
		if(numberOfClients > 0)
		{
			// The commission goes to the first shuffled client and comes on top of the free slots
			// rather than using one of them.
			if(allCommissionRequestsComplete==true)
			{
				Client wowTesterClient = clientsWithServedRequests[currentClient];
				CommissionClientRequest newWowTesterRequest = AppModel.Instance.ClientRequestSystem.CreateCommission(wowTesterClient);
				AddRequest(newWowTesterRequest, wowTesterClient);
				if(wowTesterClient.GetRequests().Count == MAX_REQUESTS_PER_CLIENT)
				{
					clientsWithServedRequests.Remove(wowTesterClient);
					numberOfClients--;
				}
			}
			
			// Deals requests round-robin. A client that reaches the cap is removed, and
			// currentClient stays where it is, which now points at the next client. Otherwise the
			// index moves on and wraps to 0. For clients A and B with 3 slots and no cap reached,
			// A, B and A each get one.
			for ( int i = 0; i < availableClientsToHaveRequestsCount && numberOfClients > 0; i++ )
			{
				Client wowTesterClient = clientsWithServedRequests[currentClient];
				CreateClientRequest(wowTesterClient);
				if(wowTesterClient.GetRequests().Count == MAX_REQUESTS_PER_CLIENT)
				{
					clientsWithServedRequests.Remove(wowTesterClient);
					numberOfClients--;
					if(numberOfClients == 0)
					{
						// array is empty
						break;
					}
				}
				else
				{
					// client got a request or experiment but can have multiple requests so we move to the next one
					currentClient++;
				}
				// no more clients to process, so go back to the first in list.
				if(currentClient == numberOfClients)
				{
					currentClient = 0;
				}
			}
		}
		else if(allCommissionRequestsComplete && availableClientsToHaveRequests!=null && availableClientsToHaveRequests.Count>0)
		{
			// Reached when every active met client is already at the cap; one of them is still
			// picked at random for the commission.
			int randomClient = UnityEngine.Random.Range(0, availableClientsToHaveRequests.Count);
			Client wowTesterClient = availableClientsToHaveRequests[ randomClient ];
			
			CommissionClientRequest newWowTesterRequest = AppModel.Instance.ClientRequestSystem.CreateCommission(wowTesterClient);
			
			AddRequest(newWowTesterRequest, wowTesterClient);
		}

		// Every remaining request, old or new, has its rewards recalculated last.
		foreach(ClientRequest r in _requests)
		{
			r.RefreshRewards();
		}
	}
	
	/// <summary>
	/// The level check is inclusive: a client with LevelUnlocked 5 qualifies at level 5.
	/// </summary>
	public List<Client> GetNotActivatedClientsWithUnlockedLevel(int level)
	{
		List<Client> clientsWithUnlockedLvl = new List<Client>(); 
		foreach(Client c in _clients)
		{
			
			if (!c.Activated && c.LevelUnlocked<=level)
			{
				clientsWithUnlockedLvl.Add(c);
			}
		}
		return clientsWithUnlockedLvl;
	}
	
	private Client GetClientByIdentifier(string identifier)
	{
		foreach(Client c in _clients)
		{ 
			if (c.Identifier == identifier)
				return c;
		}
		return null;
	}
	
	/// <summary>
	/// Returns how many calls to Unlock() succeeded during this run; deactivations are not counted.
	/// </summary>
	public int LockAndUnlockClients()
	{
		int clientsUnlocked = 0;
		
		int level = AppModel.Instance.PlayerProgress.Level;
		// Until the tutorial is finished, this one client is marked met and flagged for a tutorial
		// request on every call, if it exists.
		if (!AppModel.Instance.Tutorial.IsFinished)
		{
			Client brooke = GetClientByIdentifier("client_brooke_01");
			if (brooke != null)
			{
				brooke.Met = true;
				brooke.NeedRequestForTutorial = true;
			}
		}
		List<Client> newUnlockedClients = GetNotActivatedClientsWithUnlockedLevel(level);
		if ( newUnlockedClients != null && newUnlockedClients.Count > 0)
		{
			// sorting by levelUnlocked - from smaller to bigger
			newUnlockedClients.Sort((c1, c2) => c1.LevelUnlocked.CompareTo(c2.LevelUnlocked));
			
			// A candidate is unlocked only when no other variant with the same name is active;
			// because of the sort, lower-level variants are checked first.
			foreach(Client c in newUnlockedClients)
			{
				if (!c.ShouldBeDeactivated(level))
				{
					// all other equal clients by name, which aren't current client
					List<Client> otherClients = _clients.FindAll(x => x.Name == c.Name && x.Identifier!=c.Identifier);
					bool replaceOthers = true;
					for (int i = 0; i < otherClients.Count; i++)
					{
						if (otherClients[i].Active) // there are other clients that are active
						{
							replaceOthers = false;
							break;
						}
					}
					if (replaceOthers)
					if (c.Unlock())
						clientsUnlocked++;
				}
			}
		}
		
		// deactivating clients if it's time
		List<Client> activeClients = GetActiveClients();
		if ( activeClients != null && activeClients.Count > 0)
		{
			foreach(Client c in activeClients)
			{
				// A departing client is made inactive and all its requests are marked Completed,
				// so the next refresh removes those that are not in progress; ClientWentToVacation
				// is then raised.
				if (c.ShouldBeDeactivated(level))
				{
					c.Active = false;
					foreach ( var request in c.GetRequests() )
					{
						request.Completed = true;
					}
					if ( ClientWentToVacation != null )
					{
						ClientWentToVacation( c );
					}
				}
			}
		}
		return clientsUnlocked;
	}
	
	/// <summary>
	/// Lazily yields incomplete requests that match the predicate, from met, active clients in list
	/// order, and stops after count of them. With count at 0 or below the decrement never reaches
	/// 0, so every match is yielded.
	/// </summary>
	private IEnumerable<ClientRequest> GetClientRequests(Predicate<ClientRequest> predicate, int count)
	{
		var clients = _clients.Where(client => client.Met && client.Active);
		foreach (var client in clients)
		{
			var requests = client.GetRequests().Where(r => !r.Completed && predicate(r));
			foreach (var request in requests)
			{
				yield return request;
				--count;
				if (count == 0)
					yield break;
			}
		}

	}
	
	/// <summary>
	/// Yields at most one CommissionFBClientRequest, then at most one CommissionClientRequest, each
	/// using up one of count, and fills the rest with other requests. If count is 5 and both
	/// special requests exist, 3 regular ones follow. If count is 1, both special requests are
	/// still yielded.
	/// </summary>
	public IEnumerable<ClientRequest> GetRequestsForStudioScreenLeftPanel(int count)
	{
		var fbRequest = GetClientRequests(r => r is CommissionFBClientRequest, 1).FirstOrDefault();
		if (fbRequest != null)
		{
			yield return fbRequest;
			--count;
		}
		
		var premiumRequest = GetClientRequests(r => r is CommissionClientRequest, 1).FirstOrDefault();
		if (premiumRequest != null)
		{
			yield return premiumRequest;
			--count;
		}
		if (count <= 0)
			yield break;
		
		var regularRequests = GetClientRequests(r => !(r is CommissionClientRequest || r is CommissionFBClientRequest), count);
		foreach (var request in regularRequests)
			yield return request;
	}
	
	/// <summary>
	/// Forwards an outside reveal to OnClientTasteRevealed.
	/// </summary>
	public void ClientTasteRevealed( Client client, ClientTaste taste )
	{
		if ( OnClientTasteRevealed != null )
		{
			OnClientTasteRevealed( client, taste );
		}
	}
}
