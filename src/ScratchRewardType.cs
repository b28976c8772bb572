/// <summary>
/// Scratch prize kinds; None is 0, grand prizes are 1 to 3, regular rewards 4 to 6.
/// </summary>
public enum ScratchRewardType
{
    None,
    GrandPrizeCash,
    GrandPrizeGiftCards,
    GrandPrizeDesign,
    Cash,
    SP,
    GiftCards
}
