/*
 * Tracks a goal of buying clothes racks. Once subscribed, each rack purchase raised by the
 * boutique screen counts one toward the quantity through the base completion test. Before
 * creation, the goal checks that enough unbought racks exist to reach the target.
 */
using UnityEngine;

public class BuyClothesRackGoal : Goal
{
    public override string Description
    {
        get
        {
            string result = string.Empty;

            if (this.Quantity == 1)
            {
                result = "Buy a clothes rack!";
            }
            else
            {
                result = string.Format("Buy {0} clothes racks!", this.Quantity);
            }

            return result;
        }
    }

    public override void Subscribe()
    {
        BoutiqueScreen.OnRackPurchase += this.TestBuyClothesRackGoalForComplete;
    }

    public override void Unsubscribe()
    {
        BoutiqueScreen.OnRackPurchase -= this.TestBuyClothesRackGoalForComplete;
    }

    public void TestBuyClothesRackGoalForComplete()
    {
        this.TestForComplete(1);
    }

    public override bool PreconditionsMetForCreation()
    {
        if(!base.PreconditionsMetForCreation())
            return false;

        int numClothesRacksAvailable = 0;
        // Only unbought racks on floors already purchased are counted. For example, two purchased
        // floors with 1 and 2 unbought racks give 3, which is enough for a quantity of 3.
        foreach(BoutiqueFloor floor in AppModel.Instance.Boutique.boutiqueFloors)
        {
            if(floor.Purchased)
            {
                foreach(ClothesRack rack in floor.clothesRacks)
                {
                    if(!rack.Purchased)
                    {
                        numClothesRacksAvailable++;
                    }
                }
            }
        }

        if(numClothesRacksAvailable >= this.Quantity)
        {
            return true;
        }

        return false;
    }
}
