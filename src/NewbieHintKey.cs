/// <summary>
/// Hint numbers that screens pass to setHint (the values of HintManager.HintType).
/// </summary>
public static class NewbieHintKey
{
    public const int BoutiqueScreenHint = (int)HintManager.HintType.Boutique;
}
