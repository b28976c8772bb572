/*
 * Swipe direction for tutorial steps; None is 0, the default value.
 */
namespace Tutorial
{
    public enum SwipeDirectionType
    {
        None,
        Left,
        Right
    }
}
