/*
 * Describes one scratch-card prize: its type, an amount or a design, and whether it has been
 * revealed. Instances are made only through the static factories, each setting the type plus
 * either an amount or a design. ChooseGrandPrize makes a weighted, seeded choice among cash, gift
 * cards and a design. The design branch falls back to cash when no design can be picked.
 */
using System;
using Fashion;

public class ScratchReward 
{
    private ScratchReward(ScratchRewardType type)
    {
        // The None type is rejected by the assertion, since every factory passes a concrete type.
        Contract.Assert(type != ScratchRewardType.None);

        RewardType = type;
        IsRevealed = false;
    } 

    #region Properties

    public ScratchRewardType RewardType { get; private set; }

    public int Amount { get; private set; }

    public ClothesModel Design { get; private set; }

    public bool IsGrand
    {
        get
        {
            return RewardType == ScratchRewardType.GrandPrizeCash
                || RewardType == ScratchRewardType.GrandPrizeDesign
                || RewardType == ScratchRewardType.GrandPrizeGiftCards;
        }
    }

    public bool IsRevealed { get; set; }

    #endregion

    public static ScratchReward CashReward(int amount)
    {
        return new ScratchReward(ScratchRewardType.Cash)
        {
            Amount = amount
        };
    }

    public static ScratchReward GiftCardsReward(int amount)
    {
        return new ScratchReward(ScratchRewardType.GiftCards)
        {
            Amount = amount
        };
    }

    public static ScratchReward SPReward(int amount)
    {
        return new ScratchReward(ScratchRewardType.SP)
        {
            Amount = amount
        };
    }

    public static ScratchReward GrandPrizeCash(int amount)
    {
        return new ScratchReward(ScratchRewardType.GrandPrizeCash)
        {
            Amount = amount
        };
    }

    public static ScratchReward GrandPrizeGiftCards(int amount)
    {
        return new ScratchReward(ScratchRewardType.GrandPrizeGiftCards)
        {
            Amount = amount
        };
    }

    public static ScratchReward GrandPrizeDesign(ClothesModel design)
    {
        return new ScratchReward(ScratchRewardType.GrandPrizeDesign)
        {
            Design = design
        };
    }

    public static ScratchReward ChooseGrandPrize(int seed)
    {
        GameBalance balance = AppModel.Instance.GameBalance;

        int bigCashProb = balance.GrandPrizeCashChance;
        int bigGiftCardProb = bigCashProb + balance.GrandPrizeGiftCardChance;
        // The thresholds are cumulative. For example, chances 50, 30 and 20 give 50, 80 and 100,
        // so rolls 0-49 pick cash, 50-79 gift cards and 80-99 a design.
        int designProb = bigGiftCardProb + balance.GrandPrizeDesignChance;

        // Seeding with the stored seed makes the same seed give the same roll each time.
        System.Random random = new System.Random(seed);
        // The upper bound of Next is exclusive, so every unit of the weights can be rolled.
        int rand = random.Next(0, designProb);

        if (rand < bigCashProb)
        {
            return GrandPrizeCash(balance.GrandPrizeCashAmount);
        }

        if (rand < bigGiftCardProb)
        {
            return GrandPrizeGiftCards(balance.GrandPrizeGiftCardAmount);
        }

        if (rand < designProb)
        {
            return DesignGrandPrize(seed);
        }

        // This is reached when all chances sum to 0, since Next(0, 0) returns 0, which is not
        // below 0; a negative sum makes Next throw instead.
        UnityEngine.Debug.LogError("Generated incorrect CycleReward");
        return GrandPrizeCash(balance.GrandPrizeCashAmount);
    }

    /// <summary>
    /// The same seed as the type roll is reused, so a given seed always picks the same model from
    /// the same list; the sample the type roll took is skipped.
    /// </summary>
    private static ScratchReward DesignGrandPrize(int seed)
    {
        Package package = AppModel.Instance.FashionPackagesManager.GetPackageByName("BonusPackage", false);

        ScratchReward reward = null;

        if (package != null)
        {
            var allModels = package.GetEditableNotUnlockedClothesModels();

            if (allModels.Count > 0)
            {
                var random = new System.Random(seed);
                random.Next();
                // The index always falls within 0 to Count - 1, so any model not yet unlocked in
                // the package can be chosen.
                int index = random.Next(0, allModels.Count);
                reward = ScratchReward.GrandPrizeDesign(allModels[index]);
            }
        }

        if (reward == null) // couldn't create DesignGrandPrize. Create default grand prize cash 
        {
            // Cash is the result when the package is missing or has no models left to unlock.
            reward = GrandPrizeCash(AppModel.Instance.GameBalance.GrandPrizeCashAmount);
        }

        return reward;
    }

    public override string ToString()
    {
        return string.Format("Reward type: {0}, amount: {1}", RewardType, Amount);
    }
}
