/// <summary>
/// Reward kind; None is 0, so an unset reward field holds None.
/// </summary>
public enum RewardType
{
    None,
    Coin,
    SP
}
