/*
 * Tracks a goal of earning coins, where each CoinsEarned event hands its value straight to the
 * base completion test. When randomized, the target is sized from the active production levels for
 * the player's level and the boutique's available racks.
 */
using System.Linq;
using UnityEngine;

public class CoinsGoal : Goal
{
    public override string Description
    {
        get
        {
            string _description = string.Empty;

			if (this.Quantity == 1)
			{
				_description = "Earn a coin!";
			}
			else
			{
				_description = "Earn " + this.Quantity + " coins! ";
			}

            return _description;
        }
    }

    public override void Subscribe()
    {
        AppModel.Instance.PlayerProgress.CoinsEarned += TestForComplete;
    }

    public override void Unsubscribe()
    {
        AppModel.Instance.PlayerProgress.CoinsEarned -= TestForComplete;
    }

    public override void SetupRandomElements()
    {
        var productionLevelsManager = AppModel.Instance.ProductionLevelsManager;
        var productionLevels = productionLevelsManager.GetActiveProductionLevels(AppModel.Instance.PlayerProgress.Level);

        // Ordering by SalesTime and taking the last entry picks the level with the longest sales
        // time; Last throws if none are active. For SalesPrice 15, 4 available racks and the
        // default multiplier of 2, the target is 15 × 4 × 2 = 120 coins.
        var orderedProductionLevels = productionLevels.OrderBy(p => p.SalesTime).ToList();
        var productionLevel = orderedProductionLevels.Last();

        if (_numberOfProductionRunsMultiplier <= 0)
            _numberOfProductionRunsMultiplier = 2;

        var boutique = AppModel.Instance.Boutique;
        var numberOfCoins = productionLevel.SalesPrice * boutique.GetClothesRacksAvailable() * _numberOfProductionRunsMultiplier;

        this.Quantity = Mathf.RoundToInt(numberOfCoins);
    }
}
