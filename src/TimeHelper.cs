using UnityEngine;
using System;

public static class TimeHelper
{
    private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0);

    /// <summary>
    /// Converst the current time to epoch.
    /// </summary>
    public static double epochTime
    {
        get
        {
            // Uses UTC, so the result does not depend on the device's time zone.
            return DateTime.UtcNow.Subtract(_epoch).TotalSeconds;
        }
    }
}
