using UnityEngine;
using UnityEngine.UI;
using GALMEZA.Plugins.Advertise.Appodeal;

/// <summary>
/// Hides this object while ads are disabled and shows it again when they are turned back on.
/// </summary>
public class NoAdsUIDisabler: MonoBehaviour {

    /// <summary>
    /// Start applies the stored state; OnEnable alone cannot, because a hidden object is only
    /// re-enabled through the event.
    /// </summary>
    private void Start() {        
        SetActiveUI(AdvertiseManager.IsAdsDisabled);
    }

    private void OnEnable() {
        AdvertiseManager.OnAdsDisableChange += SetActiveUI;
    }

    private void OnDisable() {
        AdvertiseManager.OnAdsDisableChange -= SetActiveUI;
    }

    private void SetActiveUI(bool state) {
        gameObject.SetActive(!state);
    }
}
