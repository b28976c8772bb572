/*
 * Maps an EasingType to a curve f(t, b, c, d) that runs from b at t = 0 to b + c at t = d; any
 * type not matched, Linear included, gets the linear curve.
 */
using System;

/// <summary>
/// Easing curves in the (t, b, c, d) form: time, begin value, change, duration.
/// </summary>
internal static class EasingFunctions
{
    public static EasingDelegate GetEasingFunction(EasingType type)
    {
        switch (type)
        {
            case EasingType.CubicOut:
                return CubicOut;
            case EasingType.CubicInOut:
                return CubicInOut;
            case EasingType.SinusoidalIn:
                return SinusoidalIn;
            default:
                return Linear;
        }
    }

    static float Linear(float t, float b, float c, float d)
    {
        return c * t / d + b;
    }

    static float CubicOut(float t, float b, float c, float d)
    {
        t = t / d - 1;
        return c * (t * t * t + 1) + b;
    }

    static float CubicInOut(float t, float b, float c, float d)
    {
        // t is rescaled to 0..2 so each half of the curve covers half the duration; e.g. t = d/2
        // gives t = 1, then t = -1, so c/2 * (-1 + 2) + b = b + c/2.
        t /= d / 2;
        if (t < 1)
        {
            return c / 2 * t * t * t + b;
        }
        t -= 2;
        return c / 2 * (t * t * t + 2) + b;
    }

    static float SinusoidalIn(float t, float b, float c, float d)
    {
        return -c * (float)Math.Cos(t / d * (Math.PI / 2)) + c + b;
    }
}
