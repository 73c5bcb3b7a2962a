/*
 * Panel for Google Play friends: a button toggles the Play Services connection, and while
 * connected, each frame refreshes up to eight rows from the friends list.
 */
using UnityEngine;
using SA.Common.Pattern;
using GALMEZA.Game;
using GALMEZA.Portable.Singletons;
using UnityEngine.UI;
using GALMEZA.Portable.UI;


public class GoogleFriendsUIController : UIController
{
    Sprite defaultTexture;

    public Button[] ConnectionDependedntButtons;

    public FriendInfoPresenter[] rows;

    public void ConncetButtonPress()
    {
        Debug.Log("GooglePlayManager State  -> " + GooglePlayConnection.State.ToString());
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
        {
            SA_StatusBar.text = "Disconnecting from Play Service...";
            GooglePlayConnection.Instance.Disconnect();
        }
        else
        {
            SA_StatusBar.text = "Connecting to Play Service...";
            GooglePlayConnection.Instance.Connect();
        }
    }

    private void Update()
    {
        if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
        {
            return;
        }

        // i is the row index. It advances even for ids with no player data, which leaves that row
        // unchanged. After the eighth entry i becomes 8 and the loop stops, so only rows 0 to 7
        // are used.
        int i = 0;
        foreach (string playerId in GooglePlayManager.Instance.friendsList)
        {
            GooglePlayerTemplate player = GooglePlayManager.Instance.GetPlayerById(playerId);
            if (player != null)
            {
                rows[i].SetInfo(player.playerId, player.name,
                    player.hasIconImage && player.icon != null,
                    player.hasHiResImage && player.image != null, player.icon);
            }

            i++;
            if (i > 7)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Update shows whatever GooglePlayManager.friendsList holds, so rows appear once that list is
    /// filled.
    /// </summary>
    public void LoadFriendsList()
    {
        GooglePlayManager.Instance.LoadFriends();
    }
}
