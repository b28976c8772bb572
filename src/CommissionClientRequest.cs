/*
 * A request for one specific clothes model, with a paid flag. Its Serialize merges the base
 * request's dictionary with PaidFor and the design's name. Its Deserialize resolves that name back
 * to a model through ClothesModelManager.
 */
using System.Collections.Generic;
using System.Linq;
using Fashion;

public class CommissionClientRequest : ClientRequest
{
    private const string _requestType = "CommissionClientRequest";

    public CommissionClientRequest()
    {
    }

    public CommissionClientRequest(Dictionary<string, object> data)
    {
        // The base data is read explicitly first, because the call below resolves to this class's
        // override, which reads only the subclass keys.
        base.Deserialize(data);
        Deserialize(data);
    }
    
    public bool PaidFor { get; set; }
    
    public ClothesModel SpecificDesign { get; set; }

    public override ClientRequestType RequestType
    {
        get
        {
            return ClientRequestType.CommissionRequest;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        // ToDictionary throws ArgumentException on a duplicate key, so the keys added below must
        // differ from the base request's keys.
        data = data.Concat(base.Serialize()).ToDictionary(x => x.Key, x => x.Value);
        // SpecificDesign must be set here; if it is null, this line throws NullReferenceException.
        string designName = SpecificDesign.Name;
        Dictionary<string, object> requestData = new Dictionary<string, object>
        {
            { "PaidFor", PaidFor },
            { "SpecificDesignName", designName },
        };
        data = data.Concat(requestData).ToDictionary(x => x.Key, x => x.Value);
        return data;
    }

    public override void Deserialize(Dictionary<string, object> data)
    {
        PaidFor = false;
        if (data.ContainsKey("PaidFor"))
        {
            PaidFor = (bool)data["PaidFor"];
        }
        // SpecificDesignName must be present; PaidFor falls back to false when absent.
        string specificClothesID = (string)data["SpecificDesignName"];
        ClothesModelsManager manager = AppModel.Instance.ClothesModelManager;
        SpecificDesign = manager.GetModelByName(specificClothesID, false);
    }

    public override void SetupRequest()
    {
        // Rewards are refreshed and progress is reset, and the cached design fields are cleared so
        // they are rebuilt later.
        RefreshRewards();
        InProgress = false;
        Completed = false;
        _designTraits = null;
        _design = null;
    }
}
