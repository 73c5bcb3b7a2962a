/*
 * Panel that shows the signed-in player's icon in the same way as GooglePlayUIController, starts a
 * connection through GoogleServicesManager, and hides itself while raising the static PanelDisable
 * event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SA.Common.Pattern;
using GALMEZA.Portable.UI;

public class GoogleServicesUIController : UIController {

    public static event Action PanelDisable;

    [SerializeField] private Image _playerImage;

    private void OnEnable() {
        // Checks the current player first, so an icon that is already loaded shows without waiting
        // for an event.
        ListenPlayer(GooglePlayManager.Instance.player);
        GooglePlayManager.OnPlayerDataRecived += ListenPlayer;
    }

    private void OnDisable() {
        GooglePlayManager.OnPlayerDataRecived -= ListenPlayer;
        if (GooglePlayManager.Instance.player != null) {
            GooglePlayManager.Instance.player.SmallPhotoLoaded -= SetIcon;
        }
    }

    private void ListenPlayer(GooglePlayerTemplate googlePlayerTemplate) {
        if (!_playerImage) { return; }

        if (googlePlayerTemplate != null) {
            if (googlePlayerTemplate.icon != null) {
                _playerImage.sprite = GooglePlayManager.Instance.player.icon.ToSprite();
                _playerImage.enabled = true;
            } else {
                // SetIcon removes this subscription from the manager's current player only after a
                // non-null icon arrives.
                googlePlayerTemplate.SmallPhotoLoaded += SetIcon;
            }
        }
    }


    private void SetIcon(Texture2D icon) {
        if (!icon) {
            return;
        }

        GooglePlayManager.Instance.player.SmallPhotoLoaded -= SetIcon;

        _playerImage.sprite = icon.ToSprite();
        _playerImage.enabled = true;
    }

    public void Connect() {
        GoogleServicesManager.Instance.Connect();
    }

    public void Disable(){
        // Deactivating runs OnDisable, which drops the player subscriptions before PanelDisable
        // handlers run.
        gameObject.SetActive(false);

        if (PanelDisable != null) {
            PanelDisable();
        }
    }
}
