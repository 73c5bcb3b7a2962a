using UnityEngine;
using UnityEngine.UI;
using GALMEZA.Plugins.Advertise.Appodeal;

/// <summary>
/// Hides this object while ads are disabled and shows it again when they are turned back on.
/// </summary>
public class NoAdsUIDisabler: MonoBehaviour {

    /// <summary>
    /// Start applies the stored state; the event, heard from Awake to OnDestroy, re-enables a
    /// hidden object.
    /// </summary>
    private void Start() {        
        SetActiveUI(AdvertiseManager.IsAdsDisabled);
    }

    private void Awake() {
        AdvertiseManager.OnAdsDisableChange += SetActiveUI;
    }

    private void OnDestroy() {
        AdvertiseManager.OnAdsDisableChange -= SetActiveUI;
    }

    private void SetActiveUI(bool state) {
        gameObject.SetActive(!state);
    }
}
