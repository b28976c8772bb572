/*
 * Models the shop as an ordered list of floors, each holding clothes racks.
 * ParseBoutiqueFloorsFromPlist builds floors from plist data. While parsing, it picks the first
 * unlocked floor as current and forwards each floor's SaleProcessStarted event to the boutique's
 * own event. Deserialize then overlays saved state onto the floors by list position.
 * currentFloorNumber stays at -1 until a floor is chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class Boutique : IPlistSerializable
{
    private List<BoutiqueFloor> _floors;

    public Boutique()
    {
        // -1 means no floor is chosen yet; reading currentFloor in that state throws.
        currentFloorNumber = -1;
        _floors = new List<BoutiqueFloor>();
    }
    public int currentFloorNumber { get; set; }

    public ReadOnlyCollection<BoutiqueFloor> boutiqueFloors
    {
        get
        {
            return _floors.AsReadOnly();
        }
    }

    public BoutiqueFloor currentFloor
    {
        get
        {
            // currentFloorNumber is used as a list position, so it only finds the right floor when
            // FloorNumber matches the floor's index in _floors.
            return _floors[currentFloorNumber];
        }
    }

    public Action<SaleProcessModel> SaleProcessStarted;

    public Dictionary<string, object> Serialize()
    {
        List<object> l = new List<object>();
        foreach (BoutiqueFloor s in _floors)
            l.Add(s.Serialize());
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("floors", l);
        return data;
    }

    public void Deserialize(Dictionary<string, object> data)
    {
        if (data.ContainsKey("floors"))
        {
            List<object> l = (List<object>)data["floors"];

            for (int i = 0; i < l.Count; ++i)
            {
                // Saved entry i always applies to _floors[i]; a saved entry beyond the existing
                // floors gets a new default floor first.
                if (_floors.Count == i)
                {
                    UnityEngine.Debug.LogWarning("Adding new floor " + i);
                    _floors.Add(new BoutiqueFloor());
                }
                _floors[i].Deserialize((Dictionary<string, object>)l[i]);
            }
        }
    }

    public ReadOnlyCollection<BoutiqueFloor> GetBoutiqueFloorsByLevel(int level)
    {
        List<BoutiqueFloor> l = new List<BoutiqueFloor>();
        foreach (BoutiqueFloor e in _floors)
        {
            // Only floors whose LevelRequired equals the level exactly are returned.
            if (e.LevelRequired == level)
                l.Add(e);
        }
        return l.AsReadOnly();
    }

    /// <summary>
    /// return count of availablie(purchased) clother racks in bouquiqueFloors
    /// </summary>
    /// <returns>cout of rakcs</returns>
    public int GetClothesRacksAvailable() 
    {
        int count = 0;

        foreach (BoutiqueFloor floor in _floors)
        {
            // A rack counts only when both its floor and the rack itself are unlocked and
            // purchased.
            if (floor.Unlocked && floor.Purchased)
            {
                foreach (ClothesRack rack in floor.clothesRacks)
                {
                    if (rack.Unlocked && rack.Purchased)
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }

    public bool ParseBoutiqueFloorsFromPlist(List<object> floorsFromPlist)
    {
        foreach (Dictionary<string, object> floor in floorsFromPlist)
        {
            BoutiqueFloor boutiqueFloor = new BoutiqueFloor();
            // Each listed key must be present with exactly this type, or the lookup or cast
            // throws; the method returns true whenever it finishes.
            boutiqueFloor.Unlocked = (bool)floor["unlocked"];
            boutiqueFloor.Purchased = (bool)floor["purchased"];
            boutiqueFloor.Premium = (bool)floor["premium"];
            boutiqueFloor.FloorNumber = (int)floor["floorNumber"];
            boutiqueFloor.LevelRequired = (int)floor["levelRequired"];
            boutiqueFloor.CoinCost = (int)floor["coinCost"];
            boutiqueFloor.CardCost = (int)floor["cardCost"];

            // The first unlocked floor in list order becomes current, and only while no floor is
            // chosen, so later calls leave the choice alone.
            if (currentFloorNumber == -1 && boutiqueFloor.Unlocked)
            {
                currentFloorNumber = boutiqueFloor.FloorNumber;
            }

            foreach (Dictionary<string, object> rack in (List<object>)floor["ClothesRacks"])
            {
                ClothesRack clothesRack = new ClothesRack();
                clothesRack.Purchased = (bool)rack["purchased"];
                clothesRack.LevelRequired = (int)rack["levelRequired"];
                clothesRack.PurchaseCost = (int)rack["purchaseCost"];
                boutiqueFloor.AddRack(clothesRack);
            }
            // The boutique's event is read when a sale fires, not when the handler is added, so
            // handlers attached later still receive the sale.
            boutiqueFloor.SaleProcessStarted += (SaleProcessModel sale) =>
            {
                if (SaleProcessStarted != null)
                {
                    SaleProcessStarted.Invoke(sale);
                }
            };
            _floors.Add(boutiqueFloor);
        }

        return true;
    }
}
