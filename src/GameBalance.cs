/*
 * Holds game tuning values: fixed constants, a rush-sale cost table built in the constructor, and
 * fields filled from the startup plist. ParseStartUpPlist reads the progression keyframes into
 * ExpToLevelUp and the gameplay parameters into the named fields. A missing key or a value of
 * another type throws from the lookups and casts.
 */
using System.Collections.Generic;
using Fashion;
using PlistCS;
using UnityEngine;

public class GameBalance
{
    /// <summary>
    /// Index n holds the xpPerLevel of level n + 1, as ParseStartUpPlist stores it.
    /// </summary>
    public int[] ExpToLevelUp;
    public int cardCostToUnlockClient;
    public int CardsToCoinsConversionRate;
    public int FirstScratchLevel;
    public int GrandPrizeCashAmount;
    public int GrandPrizeGiftCardAmount;
    public int GrandPrizeCashChance;
    public int GrandPrizeGiftCardChance;
    public int GrandPrizeDesignChance;
    public int LevelBeforeCommissions;
    public int CommissionCoinModifier;
    public int CommissionXPModifier;
    public int CommissionCost;
    public int PremiumRequestCost;

    public int TipCost;
	public int MinLevelForRatingPrompt;
    public const int PileItemCount = 9;

    public const int RewardBoxCashCount = 7;
    public const int RewardBoxSPCount = 7;
    public const int RewardBoxSPAmount = 10;
    public const int RewardBoxCashAmount = 10;

	public const int BoutiqueFloorCount = 5;

    public const int RushSaleTime = 10;
    public const int MaxDesignsPerGroup = 8;

    public const int SpPerItemSale = 2;

    public const int GiftCardsToRestoreDesign = 2;
    public const int GiftCardsToScratchAgain = 1;

    public const int TutorialProductionTime = 3;
    public const float ScratchHours = 4.0f;

    public struct CostByTime
    {
        public int SaleTime;
        public int SaleCost;
        public CostByTime(int time, int cost)
        {
            this.SaleTime = time;
            this.SaleCost = cost;
        }
    }
    /// <summary>
    /// The constructor fills this in ascending SaleTime order with costs rising from 1 to 4; the
    /// final entry's time is -1.
    /// </summary>
    public List<CostByTime> RushSaleCostValuesByTime;

    public GameBalance()
    {
        this.RushSaleCostValuesByTime = new List<CostByTime>();
        this.RushSaleCostValuesByTime.Add(new CostByTime(30, 1));
        this.RushSaleCostValuesByTime.Add(new CostByTime(60, 2));
        this.RushSaleCostValuesByTime.Add(new CostByTime(240, 3));
        this.RushSaleCostValuesByTime.Add(new CostByTime(-1, 4));
    }

    public void ParseStartUpPlist(Dictionary<string, object> rootDict)
    {
        #region Levels

        var levelRawData = (List<object>)rootDict["progressionKeyframes"];
        // The array is sized by the number of keyframes, so levels must run from 1 to that count.
        // Three keyframes for levels 1–3 fill indexes 0–2. A level of 0 or one above the count
        // throws IndexOutOfRangeException, and a skipped level leaves its slot at 0.
        ExpToLevelUp = new int[levelRawData.Count];

        foreach (Dictionary<string, object> item in levelRawData)
        {
            ExpToLevelUp[(int)item["level"] - 1] = (int)item["xpPerLevel"];
        }

        #endregion

        #region Balance Elements

        var balanceRawData = (Dictionary<string, object>)rootDict["gameplayParameters"];
        // Every key is required, and each raw value must already be a boxed int for its cast to
        // succeed.
        cardCostToUnlockClient = (int)balanceRawData["cardCostToUnlockClient"];
        CardsToCoinsConversionRate = (int)balanceRawData["cardsToCoinsConversionRate"];
        // FirstScratchLevel is read from the firstBonusLevel key.
        FirstScratchLevel = (int)balanceRawData["firstBonusLevel"];
        GrandPrizeCashAmount = (int)balanceRawData["grandPrizeCashAmount"];
        GrandPrizeGiftCardAmount = (int)balanceRawData["grandPrizeGiftCardAmount"];
        GrandPrizeCashChance = (int)balanceRawData["grandPrizeCashChance"];
        GrandPrizeGiftCardChance = (int)balanceRawData["grandPrizeGiftCardChance"];
        GrandPrizeDesignChance = (int)balanceRawData["grandPrizeDesignChance"];
        LevelBeforeCommissions = (int)balanceRawData["levelBeforeCommissions"];
        CommissionCoinModifier = (int)balanceRawData["commissionCoinModifier"];
        CommissionXPModifier = (int)balanceRawData["commissionXPModifier"];
        CommissionCost = (int) balanceRawData["commissionCost"];
        PremiumRequestCost = (int) balanceRawData["premiumRequestCost"];
        TipCost = (int)balanceRawData["tipCost"];
        MinLevelForRatingPrompt = (int)balanceRawData["minLevelForRatingPrompt"];
        #endregion
    }
}
