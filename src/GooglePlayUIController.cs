/*
 * Shows the Google Play player's icon in an Image: at once when the player and icon are already
 * known, otherwise after SmallPhotoLoaded delivers the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using SA.Common.Pattern;

public class GooglePlayUIController : MonoBehaviour 
{

	public Image image;

	public void Initialize() {
		
	}

	private void OnEnable() {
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
		if (!image) {return;}

		if( googlePlayerTemplate!=null ) {
			if( googlePlayerTemplate.icon!=null ) {
				// Reads the icon from the manager's current player rather than from the argument.
				image.sprite = GooglePlayManager.Instance.player.icon.ToSprite();
                image.enabled = true;
            } else {
				// SetIcon unsubscribes itself from the current player once a non-null icon
				// arrives. A null icon keeps the subscription.
				googlePlayerTemplate.SmallPhotoLoaded += SetIcon;
			}
		}
	}

	private void SetIcon(Texture2D icon) {
		if (!icon) {
			return;
		}
		GooglePlayManager.Instance.player.SmallPhotoLoaded -= SetIcon;

		image.sprite = icon.ToSprite();
		image.enabled = true;
    }
}
