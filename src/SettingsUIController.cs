/*
 * Settings screen whose controls are filled from SettingsController's SettingsDefault each time it
 * is enabled. Its public methods take the changed control and pass the value to SettingsController
 * or ResolutionManager. hintsToggle is not read or written here.
 */
using GALMEZA.Portable.Singletons;
using GALMEZA.Portable.UI;
using UnityEngine;
using UnityEngine.UI;

public class SettingsUIController : UIController
{
    [SerializeField]
    Toggle soundToggle;
    
    [SerializeField]
    Toggle hintsToggle;

    [SerializeField]
    Slider sensitivitySlider;

    [SerializeField]
    Slider graphicsQualitySlider;

    public override ControllerNames Name => ControllerNames.SettingsUIController;

    public void OnEnable()
    {
        if (soundToggle)
        {
            soundToggle.isOn = AutoSingletonMonoBehaviour<SettingsController>.Instance.SettingsDefault.Sound;
        }

        if (sensitivitySlider)
        {
            sensitivitySlider.value = AutoSingletonMonoBehaviour<SettingsController>.Instance.SettingsDefault.Sensitivity;
        }

        if (graphicsQualitySlider)
        {
            graphicsQualitySlider.value = AutoSingletonMonoBehaviour<SettingsController>.Instance.SettingsDefault.GraphicsQuality;
        }
    }

    public void Play()
    {
        // Switches the UI to the level controller.
        GALMEZA.Game.UI.GameUIManager.Instance.SetActiveController(GALMEZA.Portable.UI.ControllerNames.LevelController);
    }

    public void SetAutOResolution(Toggle toggle)
    {
        // Writes a static flag on ResolutionManager, not a SettingsController value.
        ResolutionManager.IsAutoEnabled = toggle.isOn;
    }

    public void SetSensitivity(Slider slider)
    {
        // Slider values are truncated to int, so 2.7 becomes 2.
        AutoSingletonMonoBehaviour<SettingsController>.Instance.SetSensitivity((int)slider.value);
    }

    public void SetDefaults()
    {
        AutoSingletonMonoBehaviour<SettingsController>.Instance.SetDefaults();
    }

    public void SetSound(Toggle toggleSpriteSwap)
    {
        AutoSingletonMonoBehaviour<SettingsController>.Instance.SetSound(toggleSpriteSwap.isOn);
    }

    public void SetGraphicLevel(Slider slider)
    {
        AutoSingletonMonoBehaviour<SettingsController>.Instance.SetSettings((int)slider.value);
    }
}
