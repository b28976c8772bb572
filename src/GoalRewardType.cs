/// <summary>
/// Kinds of goal reward; CoinsReward is 0, so it is the default value.
/// </summary>
public enum GoalRewardType
{
    CoinsReward,
    SPReward,
    GiftCardReward,
    BonusScratchReward,
    DesingReward
}
