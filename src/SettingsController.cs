using System;
using GALMEZA.Portable.Singletons;
using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs for the next run and applied at start and on each change.
/// </summary>
public class SettingsController : AutoSingletonMonoBehaviour<SettingsController>
{
    [Serializable]
    public class Settings
    {
        public bool Sound = true;
        public int Sensitivity = 5;
        public int GraphicsQuality = 2;
    }

    public override bool DontDestroy { get => true; set { } }

    /// <summary>
    /// The stored settings, or the defaults when none are stored.
    /// </summary>
    public Settings SettingsDefault => JsonUtility.FromJson<Settings>(PlayerPrefs.GetString("Settings")) ?? new Settings();

    protected override void OnAwake() => Apply(SettingsDefault);

    public void SetSound(bool isOn) => Save(SettingsDefault, s => s.Sound = isOn);
    public void SetSensitivity(int value) => Save(SettingsDefault, s => s.Sensitivity = value);
    public void SetSettings(int quality) => Save(SettingsDefault, s => s.GraphicsQuality = quality);
    public void SetDefaults() => Save(new Settings(), s => { });

    void Save(Settings settings, Action<Settings> change)
    {
        change(settings);
        PlayerPrefs.SetString("Settings", JsonUtility.ToJson(settings));
        PlayerPrefs.Save();
        Apply(settings);
    }

    /// <summary>
    /// The sound to the listener's volume, the graphics level to the quality level.
    /// </summary>
    static void Apply(Settings settings)
    {
        AudioListener.volume = settings.Sound ? 1 : 0;
        QualitySettings.SetQualityLevel(settings.GraphicsQuality);
    }
}
