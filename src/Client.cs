/*
 * Represents a client character. It has descriptive properties, tastes (traits) the player can
 * reveal, and requests. Only progress state is serialized. Deserialize applies saved tastes by
 * position onto tastes already added with AddTraitToTastes. It rebuilds requests, choosing the
 * subclass from a stored "RequestType" name, and links each one back to this client.
 * ShouldBeDeactivated combines level thresholds with whether every taste is revealed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fashion;

public class Client
{
	public Client()
	{
		_requests = new List<ClientRequest>();
		_tastes = new List<ClientTaste>();	
		Activated = false;
		NeedsToShowFinalPrize = true;
        NeedRequestForTutorial = false;
	}
	
	public string DialoguePath {  get; set; }
	public bool Active {  get; set; }
	public bool Activated {  get; set; }
	public GenericImage BodyImage {  get; set; }
	public string FaceImageName { get; set; }
	public string Name { get; set; }
	public string Identifier { get; set; }
	public int Order { get; set; }
	public int UnlockCost { get; set; }
    public int FinalRewardCash { get; set; }
    public int FinalRewardGiftCards { get; set; }
	public ClothesModel FinalRewardDesign { get; set; }
	public int LevelDisappears { get; set; }
	public int LevelDisappearsIfAllKnown { get; set; }
	public int LevelUnlocked { get; set; }
	public bool Met { get; set; }
	public bool NeedRequestForTutorial { get; set; }
    public bool NeedsToShowFinalPrize { get; set; }
	public bool ShowInRolodex { get; set; }
    public string Description { get; set; }
    public string Quote { get; set; }

    /// <summary>
    /// The requests list is appended to by AddRequest and Deserialize, and handed out live by
    /// GetEditableRequests.
    /// </summary>
    protected List<ClientRequest> _requests;
	
	protected List<ClientTaste> _tastes;

	public Dictionary<string, object> Serialize()
	{
		List<object> l = new List<object>();
        List<object> t = new List<object>();
		for (int i = 0; i < _requests.Count; ++i)
		{
			l.Add(_requests[i].Serialize());
		}
        for (int i = 0; i < _tastes.Count; ++i)
        {
            t.Add(_tastes[i].Serialize());
        }
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("Met", Met);
		data.Add("Active", Active);
		data.Add("Activated", Activated);
        data.Add("Identifier", Identifier);
		data.Add("ShowInRolodex", ShowInRolodex);
        data.Add("Tastes", t);
		data.Add("Requests", l);
		data.Add("NeedsToShowFinalPrize", NeedsToShowFinalPrize);
		return data;
	}
	
	public void Deserialize(Dictionary<string, object> data)
	{
		if (data.ContainsKey("Met"))
			Met = (bool)data["Met"];
		if (data.ContainsKey("Active"))
			Active = (bool)data["Active"];
		if (data.ContainsKey("Activated"))
			Activated = (bool)data["Activated"];
        if (data.ContainsKey("Identifier"))
            Identifier = (string)data["Identifier"];
		if (data.ContainsKey("ShowInRolodex"))
			ShowInRolodex = (bool)data["ShowInRolodex"];
		if (data.ContainsKey("Tastes"))
		{
            List<object> l = (List<object>)data["Tastes"];
            // Only as many saved tastes as already exist are applied. For example, 5 saved and 3
            // existing update 3, and the other 2 are ignored, so the saved order must match the
            // order in which traits were added.
            int min = Math.Min(l.Count, _tastes.Count);
			for (int i = 0; i < min; ++i)
			{
				_tastes[i].Deserialize((Dictionary<string, object>)l[i]);
			}
		}
		if (data.ContainsKey("Requests"))
		{
			// Loaded requests are appended to any requests the client already has.
			List<object> l = (List<object>)data["Requests"];
			for (int i = 0; i < l.Count; ++i)
			{
                ClientRequest obj = null;
                Dictionary<string, object> currReqData = (Dictionary<string, object>)l[i];
                if (currReqData.ContainsKey("RequestType"))
                {
                    // Stored request types are compared with the enum member names as strings.
                    string commissionType = Enum.GetName(typeof(ClientRequest.ClientRequestType), ClientRequest.ClientRequestType.CommissionRequest);
                    string commissionFBType = Enum.GetName(typeof(ClientRequest.ClientRequestType), ClientRequest.ClientRequestType.CommissionFacebookRequest);
                    string defaultType = Enum.GetName(typeof(ClientRequest.ClientRequestType), ClientRequest.ClientRequestType.RegularRequest);

                    if (currReqData["RequestType"].Equals(commissionType))
                    {
                        obj = new CommissionClientRequest(currReqData);
                    }
                    else if (currReqData["RequestType"].Equals(commissionFBType))
                    {
                        obj = new CommissionFBClientRequest(currReqData);
                    }
                    else if (currReqData["RequestType"].Equals(defaultType))
                    {
                        obj = new ClientRequest(currReqData);
                    }
                }
                else
                {
                    // Entries with no RequestType are read as plain requests. A RequestType
                    // matching none of the three names leaves obj null, and the assignment below
                    // then throws NullReferenceException.
                    obj = new ClientRequest(currReqData);
                }
                obj.RequestingClient = this;
                _requests.Add(obj);
			}
		}
		if (data.ContainsKey("NeedsToShowFinalPrize"))
				NeedsToShowFinalPrize = (bool)data["NeedsToShowFinalPrize"];
	}

	#region Client Tastes
	
	public ReadOnlyCollection<ClientTaste> GetTastes()
    {
        return _tastes.AsReadOnly();
    }

	public ClientTaste AddTraitToTastes(Trait trait) {
        ClientTaste newTaste = new ClientTaste(trait);
		_tastes.Add(newTaste);
        return newTaste;
	}
	#endregion

    #region Client Requests

    public ReadOnlyCollection<ClientRequest> GetRequests()
	{
		return _requests.AsReadOnly();
	}

    public IEnumerable<ClientRequest> GetRequests(Func<ClientRequest, bool> predicate)
    {
        return _requests.Where(predicate);
    }

	public List<ClientRequest> GetEditableRequests()
	{
		// This returns the live list, so changes the caller makes affect the client directly.
		return _requests;
	}

	public void AddRequest(ClientRequest request)
	{
		_requests.Add(request);
	}
    #endregion

    public bool Unlock()
    {
        Active = true;
        Activated = true;
        return true;
    }

    public bool ShouldBeDeactivated(int playerLevel)
    {
        // An inactive client is never deactivated; a threshold of 0 or less turns that check off.
        if (!Active)
        {
            return false;
        }

        if (playerLevel >= LevelDisappears && LevelDisappears > 0)
        {
            return true;
        }

        // For example, LevelDisappears 0, LevelDisappearsIfAllKnown 10 and player level 12 give
        // true only when every taste is revealed.
        if (playerLevel >= LevelDisappearsIfAllKnown && LevelDisappearsIfAllKnown > 0)
        {
            return IsAllTastesMatched();
        }
        
        return false;
    }

	public bool IsAllTastesMatched()
	{
		// A client with no tastes counts as fully matched.
		foreach (ClientTaste taste in _tastes)
		{
			if (!taste.Revealed)
			{
				return false;
			}
		}
		return true;
	}

    public override string ToString()
    {
        return Name;
    }
}
