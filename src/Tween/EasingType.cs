/// <summary>
/// The easing curves a tween can follow.
/// </summary>
public enum EasingType
{
    Linear,
    CubicOut,
    CubicInOut,
    SinusoidalIn
}
