using System;

/// <summary>
/// The game's clock: the device's local time.
/// </summary>
public static class TimeManager
{
    public static bool IsInited
    {
        get { return true; }
    }

    public static DateTime CurrentDateTime
    {
        get { return DateTime.Now; }
    }
}
