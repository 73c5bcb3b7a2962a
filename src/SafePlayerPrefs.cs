using UnityEngine;

/// <summary>
/// The game's access to PlayerPrefs for values that matter (ads, days); stored as they are.
/// </summary>
public static class SafePlayerPrefs
{
    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
