using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the friends list: the friend's id, name and icon.
/// </summary>
public class FriendInfoPresenter : MonoBehaviour
{
    [SerializeField] private Text _id;
    [SerializeField] private Text _name;
    [SerializeField] private Image _icon;

    public void SetInfo(string id, string playerName, bool hasIcon, bool hasImage, Texture2D icon)
    {
        _id.text = id;
        _name.text = playerName;
        _icon.enabled = hasIcon;
        // Filled again every frame: a sprite is made only for a new icon.
        if (hasIcon && (_icon.sprite == null || _icon.sprite.texture != icon))
        {
            _icon.sprite = icon.ToSprite();
        }
    }
}
