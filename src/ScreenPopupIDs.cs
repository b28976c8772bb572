/// <summary>
/// Keys for popup screens as string constants; unlike ScreenIDs, the values are words separated by
/// spaces.
/// </summary>
public class ScreenPopupIDs
{
    public const string LEVEL_UP_SCREEN = "Level Up Screen";
    public const string SCRATCH_TO_WIN_SCREEN = "Scratch And Win Screen";
    public const string YOU_WON_SCREEN = "You Won Screen";
    public const string GOAL_COMPLETE_SCREEN = "Goal Complete Screen";
    public const string GOAL_TAP_REWARDS_SCREEN = "Goal Tap Rewards Screen";
}
