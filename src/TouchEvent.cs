/// <summary>
/// Touch phases; Down is 0, so an unset TouchEvent reads as Down.
/// </summary>
public enum TouchEvent
{
    Down,
    Up,
    Drag,
    Tap
}
