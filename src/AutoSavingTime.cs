using System;
using UnityEngine;

/// <summary>
/// A point in time kept in PlayerPrefs under its key; started once that time has come.
/// </summary>
public class AutoSavingTime
{
    public string SaveKey;

    public AutoSavingTime(string saveKey)
    {
        SaveKey = saveKey;
    }

    public bool IsLoaded
    {
        get { return PlayerPrefs.HasKey(SaveKey); }
    }

    public DateTime StartTime
    {
        get { return new DateTime(long.Parse(PlayerPrefs.GetString(SaveKey, "0"))); }
        set { PlayerPrefs.SetString(SaveKey, value.Ticks.ToString()); }
    }

    public bool IsStarted
    {
        get { return IsLoaded && TimeManager.CurrentDateTime >= StartTime; }
    }
}
