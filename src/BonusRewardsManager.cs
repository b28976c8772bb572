/*
 * Runs a timed scratch-card bonus. It tracks when the last cycle started, how many scratches the
 * player gets, and a seeded set of five rewards. Availability depends on the player's level
 * relative to GameBalance.FirstScratchLevel, and cycles are spaced 14400 seconds (four hours) from
 * LastShowTime. GenerateRewards builds and caches the reward set, choosing the grand prize from
 * _seed. GetRewards and GetGrandPrize reuse that cache. The time, seed and scratch count are
 * persisted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BonusRewardsManager : IPlistSerializable
{
    private const int _firstLevelRewardsCount = 3;
    private const int _minRewardsCount = 1;
    private const int _maxRewardsCount = 4;

    private List<ScratchReward> _scratchRewards = new List<ScratchReward>();

    /// <summary>
    /// Starts at 1 through ResetBonusScratchRewardCount and only grows through
    /// AddBonusScratchReward, although Deserialize can load any value.
    /// </summary>
    public int _bonusScratchRewardCount;

    private int _seed;

    public BonusRewardsManager()
    {
        ResetBonusScratchRewardCount();
    }

    #region Properties

    public double LastShowTime { get; private set; }

    public bool IsFirstRun
    {
        get
        {
            return AppModel.Instance.PlayerProgress.Level == AppModel.Instance.GameBalance.FirstScratchLevel;
        }
    }

    public bool CanRun
    {
        get
        {
            return AppModel.Instance.PlayerProgress.Level >= AppModel.Instance.GameBalance.FirstScratchLevel;
        }
    }

    public double TimeToNextRun
    {
        get
        {
            // The time is read from the app-wide instance and then clamped. For example,
            // LastShowTime 1000 and epoch 5000 give 1000 + 14400 - 5000 = 10400 seconds left; once
            // the window has passed, the result is 0.
            double timeLeft = AppModel.Instance.BonusRewardsManager.LastShowTime + 14400d - TimeHelper.epochTime;

            if (timeLeft < 0)
            {
                timeLeft = 0;
            }

            return timeLeft;
        }
    }

    #endregion

    public void StartCycle()
    {
        LastShowTime = TimeHelper.epochTime;
    }

    public void EndCycle()
    {
        // The start is backdated so that the next run is due in 16 seconds: (now - 14400 + 16) +
        // 14400 - now = 16.
        LastShowTime = TimeHelper.epochTime - 14400d + 16;
        
        //refresh cached values with new time
        AppModel.Instance.ClientsManager.RefreshNewClientRequests();
    }

    #region Scratch rewards 

    public void AddBonusScratchReward(int rewardCount)
    {
        // Zero or negative amounts are ignored, so this method can only raise the count.
        if (rewardCount <= 0)
        {
            return;
        }

        _bonusScratchRewardCount += rewardCount;
    }

    public void ResetBonusScratchRewardCount()
    {
        _bonusScratchRewardCount = 1;
    }

    public int GetRewardsCount()
    {
        int currentLevel = AppModel.Instance.PlayerProgress.Level;
        int firstLevel = AppModel.Instance.GameBalance.FirstScratchLevel;

        // At exactly the first scratch level the count is always 3, whatever has been stored.
        if (currentLevel == firstLevel)
        {
            return _firstLevelRewardsCount;
        }

        if (currentLevel > firstLevel)
        {
            // Above the first level the stored count is capped at 4 and raised to at least 1. For
            // example, 6 gives 4, and a loaded 0 gives 1. Below the first level the result is 0.
            if (_bonusScratchRewardCount >= _minRewardsCount)
            {
                return Mathf.Min(_bonusScratchRewardCount, _maxRewardsCount);
            }

            return _minRewardsCount;
        }

        return 0;
    }

    #endregion

    #region IPlistSerializable 

    public Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("LastFocusShowTime", LastShowTime);
        data.Add("seed", _seed);
        data.Add("bonusScratchRewardCount", _bonusScratchRewardCount);
        return data;
    }

    public void Deserialize(Dictionary<string, object> data)
    {
        if (data.ContainsKey("LastFocusShowTime"))
        {
            LastShowTime = (double)data["LastFocusShowTime"];
        }

        if (data.ContainsKey("seed"))
        {
            _seed = (int)data["seed"];
        }

        if (data.ContainsKey("bonusScratchRewardCount"))
        {
            _bonusScratchRewardCount = (int)data["bonusScratchRewardCount"];
        }
    }

    #endregion

    #region Scratch rewards

    public ScratchReward GetGrandPrize()
    {
        // SingleOrDefault throws InvalidOperationException if more than one grand reward is
        // present; GenerateRewards adds exactly one.
        var grandPrize = GetRewards().SingleOrDefault(x => x.IsGrand);

        if (grandPrize == null)
        {
            UnityEngine.Debug.LogError("Grand Prize is null");
        }

        return grandPrize;
    }

    public IEnumerable<ScratchReward> GetRewards()
    {
        if (_scratchRewards.Count == 0)
        {
            // The set is rebuilt only when the cache is empty, and it keeps the stored seed, so
            // the grand prize roll repeats the previous one.
            GenerateRewards(updateSeed: false);
        }

        return _scratchRewards;
    }

    public IEnumerable<ScratchReward> GenerateRewards(bool updateSeed = false)
    {
        if (updateSeed)
        {
            // Unity's integer Range excludes the upper bound, so int.MaxValue itself is never
            // picked as a seed.
            _seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        }

        _scratchRewards.Clear();

        ScratchReward dollars500 = ScratchReward.CashReward(500);
        ScratchReward dollars50 = ScratchReward.CashReward(50);
        int expirienceRequiredToLevelUp = AppModel.Instance.PlayerProgress.GetExpirienceForLevelUp();
        // Integer division truncates, so 1234 experience needed gives an SP reward of 123.
        ScratchReward spFor1Level = ScratchReward.SPReward(expirienceRequiredToLevelUp / 10);
        ScratchReward oneGiftCard = ScratchReward.GiftCardsReward(1);
        ScratchReward grandPrize = ScratchReward.ChooseGrandPrize(_seed);

        _scratchRewards.Add(grandPrize);
        _scratchRewards.Add(spFor1Level); 
        _scratchRewards.Add(oneGiftCard);
        _scratchRewards.Add(dollars500);
        _scratchRewards.Add(dollars50);
        // The order is shuffled with Unity's random values rather than _seed, so positions change
        // on every generation while the grand prize stays tied to the seed; the field now points
        // to a new list.
        _scratchRewards = _scratchRewards.OrderBy(emp => UnityEngine.Random.value).ToList();

        return _scratchRewards;
    }

    #endregion
}
