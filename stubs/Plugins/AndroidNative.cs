// Stand-in for the Android Native plug-in's common parts: its Singleton, native dialogs and messages
// (answered with the button the host chose), the status bar, the rating page, Texture2D.ToSprite().
using System;
using System.Collections;
using UnityEngine;

namespace SA.Common.Pattern
{
    /// <summary>The plug-in's singleton: finds the live T or makes one on its own object that survives scene loads.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                        DontDestroyOnLoad(_instance.gameObject);
                    }
                }
                return _instance;
            }
        }

        /// <summary>Stand-in only: the native side answers on a later frame.</summary>
        internal static IEnumerator Later(Action answer)
        {
            yield return null;
            answer();
        }
    }
}

public enum AndroidDialogResult { YES, NO, CLOSED }

/// <summary>A native two-button dialog; the player's tap (the host's AndroidHost.DialogAnswer) comes on the next frame.</summary>
public class AndroidDialog : MonoBehaviour
{
    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        Debug.Log($"[AndroidDialog] {title}: {message} [{yes}] [{no}]");
        var dialog = new GameObject("AndroidDialog").AddComponent<AndroidDialog>();
        DontDestroyOnLoad(dialog.gameObject);
        dialog.StartCoroutine(dialog.Answer());
        return dialog;
    }

    IEnumerator Answer()
    {
        yield return null;
        var answer = AndroidHost.DialogAnswer;
        Debug.Log("[AndroidDialog] answered " + answer);
        Destroy(gameObject);
        ActionComplete?.Invoke(answer);
    }
}

/// <summary>A native one-button message.</summary>
public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log($"[AndroidMessage] {title}: {message}");
        return new AndroidMessage();
    }
}

/// <summary>The plug-in's on-screen status line.</summary>
public static class SA_StatusBar
{
    public static string text { get; set; } = "";
}

public static class AndroidNativeUtility
{
    public static void OpenAppRatingPage(string url) => Application.OpenURL(url);
}

public static class AndroidNativeExtensions
{
    public static Sprite ToSprite(this Texture2D texture) =>
        Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
}
