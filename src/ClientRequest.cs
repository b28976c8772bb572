using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fashion;

/// <summary>
/// A client's request for a design: the traits the client wants, the design made for it, its
/// state and its rewards. Commissions derive from it.
/// </summary>
public class ClientRequest : IComparable<ClientRequest>
{
    public enum ClientRequestType
    {
        RegularRequest,
        CommissionRequest,
        CommissionFacebookRequest
    }

    /// <summary>
    /// Traits compared by content, so two requests wanting the same traits are equal (used by
    /// ClientsManager.CreateClientRequest to avoid repeats on one client).
    /// </summary>
    private class DesignTraitsCollection : ReadOnlyCollection<Trait>
    {
        public DesignTraitsCollection(IList<Trait> traits) : base(traits)
        {
        }

        public override bool Equals(object obj)
        {
            DesignTraitsCollection other = obj as DesignTraitsCollection;
            return other != null && other.Count == Count && this.All(other.Contains);
        }

        public override int GetHashCode()
        {
            return Count;
        }
    }

    protected List<Trait> _designTraits;
    protected DesignedClothesItem _design;

    public ClientRequest()
    {
    }

    public ClientRequest(Dictionary<string, object> data)
    {
        Deserialize(data);
    }

    public Client RequestingClient { get; set; }
    public bool InProgress { get; set; }
    public bool Completed { get; set; }
    public int XPReward { get; set; }
    public int CashReward { get; set; }
    public string TipText { get; set; }
    public string BlurbMessage { get; set; }

    public virtual ClientRequestType RequestType
    {
        get
        {
            return ClientRequestType.RegularRequest;
        }
    }

    /// <summary>
    /// Makes a new regular request: fresh rewards, and the traits of a random design from the
    /// request system's pool, its primary trait first. percentB and percentC of the level's
    /// progression are the chances (in percent) that one or two of the design's explicit
    /// non-primary traits are asked for as well.
    /// </summary>
    public virtual void SetupRequest()
    {
        RefreshRewards();
        InProgress = false;
        Completed = false;
        _design = null;

        ClientRequestSystem system = AppModel.Instance.ClientRequestSystem;
        ClothesModel model = system.getRandomDesign();
        _designTraits = new List<Trait> { model.GetPrimaryTrait() };

        ClientRequestProgression progression = system.GetCurrentRequestProgression();
        int roll = UnityEngine.Random.Range(0, 100);
        int extraTraits = roll < progression.percentC ? 2 : (roll < progression.percentC + progression.percentB ? 1 : 0);
        List<Trait> candidates = model.GetModelTraits().Where(t => !t.Primary && t.Explicit).ToList();
        for (int i = 0; i < extraTraits && candidates.Count > 0; i++)
        {
            int index = UnityEngine.Random.Range(0, candidates.Count);
            _designTraits.Add(candidates[index]);
            candidates.RemoveAt(index);
        }
    }

    /// <summary>
    /// Rewards of the player's current level; commissions pay the balance's multiples of them.
    /// </summary>
    public void RefreshRewards()
    {
        ClientRequestProgression progression = AppModel.Instance.ClientRequestSystem.GetCurrentRequestProgression();
        XPReward = progression.spReward;
        CashReward = progression.cashReward;
        if (RequestType != ClientRequestType.RegularRequest)
        {
            GameBalance balance = AppModel.Instance.GameBalance;
            XPReward *= balance.CommissionXPModifier;
            CashReward *= balance.CommissionCoinModifier;
        }
    }

    /// <summary>
    /// Null for commissions, which ask for a specific design instead.
    /// </summary>
    public ReadOnlyCollection<Trait> GetDesignTraits()
    {
        return _designTraits == null ? null : new DesignTraitsCollection(_designTraits);
    }

    public void SetDesignTraits(List<Trait> designTraits)
    {
        _designTraits = designTraits;
    }

    public List<Trait> GetPrimaryTraits()
    {
        return _designTraits.Where(t => t.Primary).ToList();
    }

    public List<Trait> GetNonPrimaryDesignTraits()
    {
        return _designTraits.Where(t => !t.Primary).ToList();
    }

    public DesignedClothesItem GetCurrentDesign()
    {
        return _design;
    }

    public void SetCurrentDesign(DesignedClothesItem design)
    {
        _design = design;
    }

    /// <summary>
    /// The player's designs (active or coin-priced) that carry every trait asked for. From
    /// minimumChoicesStartingLevel on, the last traits are let go while fewer than minimumChoices
    /// designs match, down to the primary trait alone.
    /// </summary>
    public List<ClothesModel> designsForClientRequest()
    {
        ClientRequestSystem system = AppModel.Instance.ClientRequestSystem;
        ClothesModelsManager manager = AppModel.Instance.ClothesModelManager;
        List<ClothesModel> owned = manager.GetUnlockedClothesModels(true);
        int minimum = AppModel.Instance.PlayerProgress.Level >= system.MinimumChoicesStartingLevel ? system.MinimumChoices : 1;
        List<Trait> traits = new List<Trait>(_designTraits);
        List<ClothesModel> models = manager.GetClothesModelsWithTrait(owned, traits);
        while ((models == null || models.Count < minimum) && traits.Count > 1)
        {
            traits.RemoveAt(traits.Count - 1);
            models = manager.GetClothesModelsWithTrait(owned, traits);
        }
        return models ?? new List<ClothesModel>();
    }

    /// <summary>
    /// Open requests before completed ones; commissions before regular requests, as on the
    /// studio's left panel.
    /// </summary>
    public int CompareTo(ClientRequest other)
    {
        if (Completed != other.Completed)
        {
            return Completed ? 1 : -1;
        }
        return other.RequestType.CompareTo(RequestType);
    }

    /// <summary>
    /// The client owns its requests and is not saved here. InProgress is not saved: the design
    /// wizard does not survive a restart.
    /// </summary>
    public virtual Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("RequestType", RequestType.ToString());
        data.Add("Completed", Completed);
        data.Add("XPReward", XPReward);
        data.Add("CashReward", CashReward);
        if (_designTraits != null)
        {
            data.Add("DesignTraits", _designTraits.Select(t => (object)t.Name).ToList());
        }
        if (_design != null)
        {
            data.Add("Design", _design.Guid);
        }
        if (TipText != null)
        {
            data.Add("TipText", TipText);
        }
        return data;
    }

    /// <summary>
    /// Traits are looked up by name and the design by guid in the portfolio, which loads first.
    /// </summary>
    public virtual void Deserialize(Dictionary<string, object> data)
    {
        if (data.ContainsKey("Completed"))
        {
            Completed = (bool)data["Completed"];
        }
        if (data.ContainsKey("XPReward"))
        {
            XPReward = (int)data["XPReward"];
        }
        if (data.ContainsKey("CashReward"))
        {
            CashReward = (int)data["CashReward"];
        }
        if (data.ContainsKey("DesignTraits"))
        {
            TraitsManager traitsManager = AppModel.Instance.TraitsManager;
            _designTraits = ((List<object>)data["DesignTraits"]).Select(n => traitsManager.GetTraitByName((string)n)).ToList();
        }
        if (data.ContainsKey("Design"))
        {
            string guid = (string)data["Design"];
            _design = AppModel.Instance.PortfolioManager.GetItems().FirstOrDefault(item => item.Guid == guid);
        }
        if (data.ContainsKey("TipText"))
        {
            TipText = (string)data["TipText"];
        }
    }
}
