/// <summary>
/// Goal terms numbered 0 to 2 in declared order, so they compare with &lt; and &gt;.
/// </summary>
public enum GoalTerm
{
    ShortTerm,
    MediumTerm,
    LongTerm
}
