/*
 * Screen switcher singleton that shows one entry of Screens at a time and swaps the background
 * sprite whenever QuestionManager raises a theme change.
 */
using GALMEZA.Patterns;
using UnityEngine;
using UnityEngine.UI;

public class GameInterface : Singleton<GameInterface>
{
    public Image background;
    public GameObject[] Screens;

    /// <summary>
    /// Subscribes only while enabled, so a disabled interface is not called by the static event.
    /// </summary>
    private void OnEnable()
    {
        QuestionManager.OnThemeChange += ChangeBackground;
    }

    private void OnDisable()
    {
        QuestionManager.OnThemeChange -= ChangeBackground;
    }

    private void ChangeBackground(QuestionManager.Themes theme)
    {
        // Loads Backgrounds/ followed by the enum name, e.g. Backgrounds/Skyrim, from Resources; a
        // missing sprite yields null.
        background.sprite = Resources.Load<Sprite>("Backgrounds/" + theme);
    }

    public void SetActive(GameObject screen)
    {
        // Only the matching entry stays active; an object not in Screens hides them all.
        for (int i = 0; i < Screens.Length; i++)
            Screens[i].SetActive(screen == Screens[i]);
    }

    public void SetActive(int index)
    {
        SetActive(Screens[index]);
    }
}
