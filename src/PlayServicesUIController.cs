/*
 * Button handlers for Google Play game requests. They send one gift request with the configured
 * icon, text and item id, open the dialog for received requests, or unload the scene named
 * SCENE_NAME.
 */
using GALMEZA.Portable.UI;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayServicesUIController : UIControllerParent 
{
    [SerializeField] private Texture2D _icon;
    public const string SCENE_NAME = "GoogleFriends";

    [SerializeField] private string _id = "ITEM_ID";

    public void SendGiftRequest() {
        GooglePlayManager.Instance.SendGiftRequest(GPGameRequestType.Gift, 1, _icon, "Here is some pie", _id);
    }

    public void OpenInbox() {
        GooglePlayManager.Instance.ShowRequestsAccepDialog();
    }

    public void Exit() {
        // Unity will not unload the only loaded scene, so this works when SCENE_NAME was loaded
        // alongside another scene.
        SceneManager.UnloadSceneAsync(SCENE_NAME);
    }    
}
