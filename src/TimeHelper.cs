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
            // Uses local time, so the result includes the device's UTC offset.
            return DateTime.Now.Subtract(_epoch).TotalSeconds;
        }
    }
}
