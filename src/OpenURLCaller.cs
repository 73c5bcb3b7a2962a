/*
 * Opens a URL from a button click, either the serialized one or one passed in.
 */
using UnityEngine;

public class OpenURLCaller : MonoBehaviour
{
    [SerializeField] string url = string.Empty;

    public void OnClick()
    {
        Application.OpenURL(url);
    }

    public void OnClick(string url)
    {
        Application.OpenURL(url);
    }
}
