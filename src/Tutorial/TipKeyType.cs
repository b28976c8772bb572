/*
 * Tutorial tip keys; None is 0, so unset keys hold None.
 */
namespace Tutorial
{
    public enum TipKeyType
    {
        None,
        LevelUp,
        SpecialRequest,
        SwipingTutorial,
        FirstScratch
    }
}
