/*
 * Holds one floor's settings and its racks. AddRack subscribes to each rack's sale event and
 * re-raises it through the floor's own event, so sales pass up to whatever listens on the floor.
 * Only Purchased and the racks' own data are saved; the other properties are set from outside
 * these methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class BoutiqueFloor
{
    public Action<SaleProcessModel> SaleProcessStarted;

    private List<ClothesRack> _racks = new List<ClothesRack>();

    public BoutiqueFloor()
    { }

    public ReadOnlyCollection<ClothesRack> clothesRacks
    {
        get
        {
            return _racks.AsReadOnly();
        }
    }

    public bool Unlocked { get; set; }

    public bool Purchased { get; set; }

    public bool Premium { get; set; }

    public int LevelRequired { get; set; }

    public int FloorNumber { get; set; }

    public int CoinCost { get; set; }

    public int CardCost { get; set; }

    public void AddRack(ClothesRack rack)
    {
        // The floor's event is checked when the sale fires, so subscribers added after the rack
        // was added still get it.
        rack.SaleProcessStarted += (SaleProcessModel sale) =>
        {
            if (SaleProcessStarted != null)
            {
                SaleProcessStarted.Invoke(sale);
            }
        };
        _racks.Add(rack);
    }

    public Dictionary<string, object> Serialize()
    {
        List<object> l = new List<object>();
        foreach (ClothesRack rack in _racks)
            l.Add(rack.Serialize());
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("purchased", Purchased);
        // Racks are saved under "racks", a different key from the "ClothesRacks" list the boutique
        // parses.
        data.Add("racks", l);
        return data;
    }

    public void Deserialize(Dictionary<string, object> data)
    {
        if (data.ContainsKey("purchased"))
        {
            Purchased = (bool)data["purchased"];
        }
        if (data.ContainsKey("racks"))
        {
            List<object> l = (List<object>)data["racks"];
            for (int i = 0; i < l.Count; ++i)
            {
                // Racks match saved entries by position. Missing racks are created through
                // AddRack, so their sale events are forwarded like the others.
                if (i == _racks.Count)
                {
                    UnityEngine.Debug.LogWarning("Adding new rack " + i);
                    AddRack(new ClothesRack());
                }
                _racks[i].Deserialize((Dictionary<string, object>)l[i]);
            }
        }
    }
}
