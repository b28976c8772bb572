/*
 * Holds the shared state and lifecycle of one player goal: progress toward Quantity, the reward
 * and its payout, skip cost, and the tags that subclasses use. A goal is filled either from a
 * config entry by InitFromDictionary or from saved data by Deserialize, which ends by calling
 * Subscribe. Subclasses hook game events in Subscribe and feed progress through TestForComplete,
 * which raises OnCompleted once QuantityCompleted reaches Quantity. After completion,
 * GiveRewardForItem pays the reward out in RewardItemCount pieces, and Serialize writes the state
 * back under the keys Deserialize reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public abstract class Goal
{
  /// <summary>
  /// Raised by Complete and by TestForComplete when the target is reached; RushComplete does not
  /// raise it and raises OnSkipped instead.
  /// </summary>
  public Action<Goal> OnCompleted;
  public Action<Goal> OnSkipped;

  private string _typeString;

  protected int _baseSkipCost;
  protected string _clientName;
  protected string _primaryTag;
  /// <summary>
  /// Comma-joined tag list, where an empty string means no secondary tags; AddSecondaryTag and
  /// GetSecondaryTagsArray keep to this form.
  /// </summary>
  protected string _secondaryTags;
  protected int _numberOfProductionRunsMultiplier;
  protected double _fractionCompletedRequiredForRandomization;

  public abstract string Description { get; }
  public bool Supported { get; protected set; }

  public string FinalDescription
  {
    get
    {
      string description,image;
      GetFinalDescription(out description, out image);
      return description;
    }
  }

  public string FinalImage
  {
    get
    {
      string description,image;
      GetFinalDescription(out description, out image);
      return image;
    }
  }

  public bool IsRandom { get; protected set; }
  public int RewardAmount { get; protected set; }
  public double RewardScaleFactor { get; protected set; }
  public int RewardAmountGiven { get; protected set; }
  public int RewardItemCount { get; protected set; }
  public GoalRewardType RewardType { get; protected set; }

  public bool Completed { get; protected set; }
  public GoalTerm Term { get; set; }

  public int TotalCostToRush
  {
    get
    {
      double cash = _baseSkipCost;
      double multipliedCash = cash * 1.0;
      // Adding 0.5 before the int cast rounds half up for non-negative values. The base is already
      // whole, so 40 becomes 40.5 and then 40, the same value GetTotalCostToRush returns.
      int costToRush = (int)(multipliedCash + 0.5);
      return costToRush;
    }
  }

  public int Quantity { get; protected set; }
  public int QuantityCompleted { get; protected set; }
  public int Uid { get; protected set; }

  protected Goal()
  {
  }

  /// <summary>
  /// Keys type, rewardAmount, quantity, baseSkipCost, primaryTag, secondaryTags and rewardType are
  /// read with direct casts, so a missing key or a value of another type throws; the remaining keys
  /// fall back to defaults.
  /// </summary>
  public virtual void InitFromDictionary(Dictionary<string, object> dict, bool random)
  {
    Supported = true;

    QuantityCompleted = 0;
    _typeString = (string)dict["type"];
    RewardScaleFactor = 1.0; // default
    if (dict.ContainsKey("rewardScaleFactor"))
    {
      // Plist numbers can arrive boxed as int or as double, so both are accepted; any other value
      // type keeps the default of 1.0.
      if (dict["rewardScaleFactor"] is double)
      {
        RewardScaleFactor = (double)dict["rewardScaleFactor"];
      }
      else if (dict["rewardScaleFactor"] is int)
      {
        RewardScaleFactor = (int)dict["rewardScaleFactor"];
      }
    }
    RewardAmount = (int)dict["rewardAmount"];
    RewardItemCount = 1;
    IsRandom = random;
    _clientName = string.Empty;

    if (dict.ContainsKey("clientName"))
      _clientName = (string)dict["clientName"];
    Quantity = (int)dict["quantity"];
    _baseSkipCost = (int)dict["baseSkipCost"];
    _primaryTag = (string)dict["primaryTag"];
    _secondaryTags = (string)dict["secondaryTags"];
    _numberOfProductionRunsMultiplier = 0;
    if (dict.ContainsKey("numberOfProductionRunsMultiplier"))
    {
      _numberOfProductionRunsMultiplier = (int)dict["numberOfProductionRunsMultiplier"];
    }
    _fractionCompletedRequiredForRandomization = 0.0;
    if (dict.ContainsKey("fractionCompletedRequiredForRandomization"))
    {
      _fractionCompletedRequiredForRandomization = Convert.ToDouble(dict["fractionCompletedRequiredForRandomization"]);
    }
    Uid = 0;
    if (dict.ContainsKey("uid"))
    {
      Uid = (int)dict["uid"];
    }
    string rewardType = (string)dict["rewardType"];
    rewardType = rewardType.ToLower();
    // RewardItemCount sets how many payouts GiveRewardForItem splits RewardAmount into: gift cards
    // pay one per item because the count equals the amount, coins pay in 7 pieces, and the other
    // types pay in a single piece.
    if (rewardType.Equals("gc"))
    {
      RewardType = GoalRewardType.GiftCardReward;
      RewardItemCount = RewardAmount;
    }
    else if (rewardType.Equals("coin") || rewardType.Equals("coins"))
    {
      RewardType = GoalRewardType.CoinsReward;
      RewardItemCount = 7;
    }
    else if (rewardType.Equals("sp"))
    {
      RewardType = GoalRewardType.SPReward;
    }
    else if (rewardType.Equals("bonusscratch"))
    {
      RewardType = GoalRewardType.BonusScratchReward;
    }
    else if (rewardType.Equals("design"))
    {
      RewardType = GoalRewardType.DesingReward;
    }
    else
    {
      // An unknown reward type falls back to coins but keeps RewardItemCount at 1, so it pays out
      // in one piece.
      Debug.LogError("Wrong Reward Type!");
      RewardType = GoalRewardType.CoinsReward;
    }

    // Only random goals with coin or style point rewards are rescaled, and ScaleReward replaces
    // the configured amount.
    if (random)
    {
      if (RewardType == GoalRewardType.CoinsReward || RewardType == GoalRewardType.SPReward)
      {
        ScaleReward();
      }
    }
  }

  /// <summary>
  /// The keys written here differ from those InitFromDictionary reads: state fields are capitalized
  /// and the reward type is stored as an int. They match Deserialize, so saved data must go back
  /// through Deserialize.
  /// </summary>
  public Dictionary<string, object> Serialize()
  {
    Dictionary<string, object> data = new Dictionary<string, object>();
    data.Add("type", _typeString);
    data.Add("baseSkipCost", _baseSkipCost);
    data.Add("clientName", _clientName);
    data.Add("primaryTag", _primaryTag);
    data.Add("secondaryTags", _secondaryTags);
    data.Add("numberOfProductionRunsMultiplier", _numberOfProductionRunsMultiplier);
    data.Add("fractionCompletedRequiredForRandomization", _fractionCompletedRequiredForRandomization);

    data.Add("IsRandom", IsRandom);
    data.Add("RewardAmount", RewardAmount);
    data.Add("RewardScaleFactor", RewardScaleFactor);
    data.Add("RewardAmountGiven", RewardAmountGiven);
    data.Add("RewardItemCount", RewardItemCount);
    data.Add("RewardType", (int)RewardType);
    data.Add("Completed", Completed);
    data.Add("Quantity", Quantity);
    data.Add("QuantityCompleted", QuantityCompleted);
    data.Add("Uid", Uid);
    data.Add("GoalTerm", (int)Term);

    return data;
  }

  public void Deserialize(Dictionary<string, object> data)
  {
    // Every key except Uid and GoalTerm is required. On a missing key or a wrong type, the error
    // is logged and any fields read before the failure keep their new values.
    try
    {
      _typeString = (string)data["type"];
      _baseSkipCost = (int)data["baseSkipCost"];
      _clientName = (string)data["clientName"];
      _primaryTag = (string)data["primaryTag"];
      _secondaryTags = (string)data["secondaryTags"];
      _numberOfProductionRunsMultiplier = (int)data["numberOfProductionRunsMultiplier"];
      // This is a direct double cast, so the stored value must be boxed as a double, as Serialize
      // writes it.
      _fractionCompletedRequiredForRandomization = (double)data["fractionCompletedRequiredForRandomization"];
      IsRandom = (bool)data["IsRandom"];
      RewardAmount = (int)data["RewardAmount"];
      RewardScaleFactor = (double)data["RewardScaleFactor"];
      RewardAmountGiven = (int)data["RewardAmountGiven"];
      RewardItemCount = (int)data["RewardItemCount"];
      RewardType = (GoalRewardType)(int)data["RewardType"];
      Completed = (bool)data["Completed"];
      Quantity = (int)data["Quantity"];
      QuantityCompleted = (int)data["QuantityCompleted"];
      if (data.ContainsKey("Uid"))
      {
        Uid = (int)data["Uid"];
      }
      else
      {
        Uid = 0;
      }
      if (data.ContainsKey("GoalTerm"))
      {
        Term = (GoalTerm)(int)data["GoalTerm"];
      }
      else
      {
        Term = GoalTerm.ShortTerm;
      }
    }
    catch (Exception e)
    {
      Debug.LogError(e.Message + "\nCouldn't deserialize Goal with type: " + _typeString);
    }
    finally
    {
      // Subscribe runs whether or not reading succeeded, so a restored goal listens to events from
      // here on without the manager subscribing it again.
      Subscribe();
    }
  }

  public void Complete()
  {
    SetCompleted(true);
  }

  /// <summary>
  /// Marks the goal done with full progress but without OnCompleted, then raises OnSkipped so
  /// listeners can tell a skip from a finished goal.
  /// </summary>
  public void RushComplete()
  {
    SetCompleted(false);

    if (OnSkipped != null)
    {
      OnSkipped(this);
    }
  }

  private void SetCompleted(bool fireEvent = true)
  {
    Debug.Log("Goal " + _typeString + " is completed!");
    // Progress is set to the target, so a rushed or force-completed goal shows as full.
    QuantityCompleted = Quantity;
    Completed = true;
    if (fireEvent && OnCompleted != null)
    {
      OnCompleted(this);
    }
  }

  /// <summary>
  /// A completed goal ignores further calls, so OnCompleted fires only once. A call with 0 adds
  /// nothing and only re-checks; with Quantity 3 and 2 already done, a call with 1 reaches 3 and
  /// completes the goal.
  /// </summary>
  public virtual void TestForComplete(int completedAmount = 1)
  {
    if (Completed)
    {
      return;
    }
    QuantityCompleted += completedAmount;
    Debug.Log("Goal " + _typeString + " has new completedAmount: added = " + completedAmount + " completed = " + QuantityCompleted + " total = " + Quantity);
    if (QuantityCompleted >= Quantity)
    {
      SetCompleted();
    }
  }

  /// <summary>
  /// Pays one piece, RewardAmount / RewardItemCount by integer division, and returns true when it
  /// pays. Once the running total reaches RewardAmount it returns false, and this check comes
  /// before the division, so a RewardAmount of 0 also returns false. Example: 70 coins in 7 items
  /// pay 10 per call, and the eighth call returns false.
  /// </summary>
  public bool GiveRewardForItem()
  {
    if (RewardAmountGiven >= RewardAmount)
    {
      return false;
    }
    int rewardAmountToGive = RewardAmount / RewardItemCount;
    RewardAmountGiven += rewardAmountToGive;
    PlayerProgress progress = AppModel.Instance.PlayerProgress;
    switch (RewardType)
    {
      case GoalRewardType.DesingReward:
        Debug.LogError("Implement me");
        return false;
      case GoalRewardType.BonusScratchReward:
        AppModel.Instance.BonusRewardsManager.AddBonusScratchReward(rewardAmountToGive);
        break;
      case GoalRewardType.CoinsReward:
        progress.AddCash(rewardAmountToGive);
        break;
      case GoalRewardType.GiftCardReward:
        progress.AddGiftCards(rewardAmountToGive);
        break;
      case GoalRewardType.SPReward:
        progress.AddExperience(rewardAmountToGive);
        break;
      default:
        Debug.LogError("Unsupported reward type: " + RewardType);
        return false;
    }
    return true;
  }

  public void PrintToDebugLog()
  {

  }

  /// <summary>
  /// Replaces RewardAmount with the highest current value times RewardScaleFactor, truncated. Coins
  /// use the top SalesPrice among the production levels active at the player's level (250 × 1.5 →
  /// 375). Style points use the top XPReward among the current client requests. An empty list
  /// yields 0.
  /// </summary>
  private void ScaleReward()
  {
    if (RewardType == GoalRewardType.CoinsReward)
    {
      ReadOnlyCollection<ProductionLevel> levels = AppModel.Instance.ProductionLevelsManager.GetActiveProductionLevels(AppModel.Instance.PlayerProgress.Level);
      int maxPrice = 0;
      foreach (ProductionLevel level in levels)
      {
        if (maxPrice < level.SalesPrice)
          maxPrice = level.SalesPrice;
      }
      RewardAmount = (int)(maxPrice * RewardScaleFactor);
    }
    else if (RewardType == GoalRewardType.SPReward)
    {
      ReadOnlyCollection<ClientRequest> clients = AppModel.Instance.ClientsManager.GetRequests();
      int reward = 0;
      foreach (ClientRequest client in clients)
      {
        if (reward < client.XPReward)
          reward = client.XPReward;
      }
      RewardAmount = (int)(reward * RewardScaleFactor);
    }
  }

  /// <summary>
  /// FinalDescription and FinalImage each call this and keep one of the two outputs. Each reward
  /// type gets its own image name, with singular text for an amount of 1 and a counted plural
  /// otherwise.
  /// </summary>
  private void GetFinalDescription(out string finalDescription, out string imageName)
  {
    finalDescription = string.Empty;
    imageName = string.Empty;
    if (RewardType == GoalRewardType.BonusScratchReward)
    {
      imageName = "bonus-fanfare-scratch-circle";
      if (RewardAmount == 1)
      {
        finalDescription = "A Bonus Scratch!";
      }
      else
      {
        finalDescription = RewardAmount + " Bonus Scratches!";
      }
    }
    else if (RewardType == GoalRewardType.CoinsReward)
    {
      imageName = "bonus-fanfare-coins-circle";
      if (RewardAmount == 1)
      {
        finalDescription = "A Coin!";
      }
      else
      {
        finalDescription = RewardAmount + " Coins!";
      }
    }
    else if (RewardType == GoalRewardType.DesingReward)
    {
      Debug.LogError("Implement me");
      return;
    }
    else if (RewardType == GoalRewardType.GiftCardReward)
    {
      imageName = "bonus-fanfare-gc-circle";
      if (RewardAmount == 1)
      {
        finalDescription = "A Gift Card!";
      }
      else
      {
        finalDescription = RewardAmount + " Gift Cards!";
      }
    }
    else if (RewardType == GoalRewardType.SPReward)
    {
      imageName = "bonus-fanfare-sp-circle";
      if (RewardAmount == 1)
      {
        finalDescription = "A Style Point!";
      }
      else
      {
        finalDescription = RewardAmount + " Style Points!";
      }
    }
    else
    {
      Debug.LogError("Error at Goal->GetFinalDescription");
      finalDescription = string.Empty;
      imageName = string.Empty;
    }
  }

  public int GetTotalCostToRush()
  {
    return _baseSkipCost;
  }

  /// <summary>
  /// Rejects bonus scratch rewards below the level where scratches start. As a side effect, a
  /// Quantity of 0 is raised to 1, so the goal can still complete.
  /// </summary>
  public virtual bool PreconditionsMetForCreation()
  {
    if (RewardType == GoalRewardType.BonusScratchReward && AppModel.Instance.PlayerProgress.Level < AppModel.Instance.GameBalance.FirstScratchLevel)
    {
      return false;
    }
    if (Quantity == 0)
    {
      Quantity = 1;
    }
    return true;
  }

  public virtual bool PreconditionsMetForRandomization()
  {
    return true;
  }

  protected List<string> GetSecondaryTagsArray()
  {
    // Split keeps empty entries, so an empty _secondaryTags gives one empty string and "A,,B"
    // gives three entries; callers drop the entries they do not need.
    List<string> result = new List<string>(_secondaryTags.Split(new string[] { "," }, StringSplitOptions.None));
    if (result != null && result.Count == 0)
    {
      return new List<string>();
    }
    return result;
  }

  /// <summary>
  /// Keeps the comma-joined form without a leading comma: "" plus A gives "A", and adding B then
  /// gives "A,B".
  /// </summary>
  protected void AddSecondaryTag(string tag)
  {
    if (_secondaryTags.Length == 0)
    {
      _secondaryTags = tag;
    }
    else
    {
      _secondaryTags = _secondaryTags + "," + tag;
    }
  }

  public virtual void SetupRandomElements()
  {
    DefaultSetupRandomElements();
  }

  /// <summary>
  /// Shifts Quantity by a random percentage. Range with int bounds excludes the top, so with 20 the
  /// draw is 0..39 and the shift is −20..19 percent. Example: Quantity 20 with a draw of 35 gives
  /// 15%, so 3 is added and Quantity becomes 23. A Quantity of 1 moves by at most 0.2 and rounds
  /// back to 1, and the result is kept at 1 or more.
  /// </summary>
  private void DefaultSetupRandomElements(int randomizationPercentage = 20)
  {
    if (Quantity == 0)
    {
      Quantity = 1;
    }
    double randomPercentage = UnityEngine.Random.Range(0, randomizationPercentage * 2);
    randomPercentage -= randomizationPercentage;
    double randomQuantity = Quantity * (randomPercentage / 100.0);
    int randomQuantityRounded = Mathf.RoundToInt((float)randomQuantity);
    Quantity += randomQuantityRounded;
    if (Quantity <= 0)
    {
      Quantity = 1;
    }
    Debug.Log("DefaultSetupRandomElements Quantity = " + Quantity);
  }

  /// <summary>
  /// Subclasses attach their progress handlers to game events here; Unsubscribe must detach the
  /// same handlers so that a replaced goal stops counting.
  /// </summary>
  public abstract void Subscribe();

  public abstract void Unsubscribe();
}
