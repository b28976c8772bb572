/*
 * Conditions that can end a tutorial step; None is 0 and so the default.
 */
namespace Tutorial
{
    public enum FinishConditionType
    {
        None,
        ScreenFocus,
        ScreenTap,
        ButtonTap,
        Timer,
        RewardsCollected,
        DesignCreated
    }
}
