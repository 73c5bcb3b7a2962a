using System;
using System.Linq;
using GALMEZA.Game.UI.RateUs;
using GALMEZA.Reusable.SceneLoader;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Jobs
{
    /// <summary>rateus [yes|no|later]: RateUsManager in a scene saved with a cooldown already past; the Level
    /// scene loads three times, the window's button for the answer is pressed when the window opens.</summary>
    public static void RateUs(string[] args)
    {
        string answer = args.Length > 0 ? args[0] : "later";
        if (!new[] { "yes", "no", "later" }.Contains(answer, StringComparer.OrdinalIgnoreCase))
        {
            Console.WriteLine("usage: rateus [yes|no|later]");
            return;
        }
        var manager = BuildRateUs(TimeManager.CurrentDateTime.AddMinutes(-1));
        for (int i = 1; i <= 3; i++)
        {
            bool opened = LoadLevelForRateUs();
            Console.WriteLine($"Level load {i}: window {(opened ? "opened" : "not opened")}, " +
                              $"cooldown until {EngineHost.GetField(manager, "_cooldownTime"):HH:mm:ss}");
            if (!opened)
                continue;
            PressRateUs(answer);
            Console.WriteLine($"pressed {answer}: stored answer {StoredRateUsAnswer}, opened address {Application.LastOpenedURL ?? "none"}, " +
                              $"window {(SceneManager.GetSceneByName("RateUsWindow").isLoaded ? "shown" : "hidden")}");
        }
    }

    public static RateUsState StoredRateUsAnswer => (RateUsState)PlayerPrefs.GetInt("RateUsWindowState", 0);

    /// <summary>A run's start: the scenes (loadingScene, RateUsWindow with its three buttons, Level), loadingScene
    /// loaded, and the object holding RateUsManager, its serialized cooldown set when one is given.</summary>
    public static RateUsManager BuildRateUs(DateTime? savedCooldown)
    {
        RegisterGameScenes();
        EngineHost.RegisterScene("Level", () => new GameObject("Level"));
        EngineHost.RegisterScene("RateUsWindow", () =>
        {
            var window = new GameObject("RateUsWindow").AddComponent<RateUsUIController>();
            foreach (var (name, action) in new (string, Action)[] { ("Yes", window.Btn_Yes), ("No", window.Btn_No), ("Later", window.Btn_Later) })
            {
                var button = new GameObject(name).AddComponent<Button>();
                button.transform.SetParent(window.transform);
                button.onClick.AddListener(() => action());
            }
        });
        EngineHost.RunUntil(() => SceneLoader.Instance != null);
        RateUsManager manager = null;
        EngineHost.Build(() =>
        {
            manager = new GameObject("RateUsManager").AddComponent<RateUsManager>();
            if (savedCooldown.HasValue)
            {
                EngineHost.SetField(manager, "_cooldownTime", savedCooldown.Value);
                EngineHost.SetField(manager, "_isInited", true);
            }
        });
        return manager;
    }

    /// <summary>Loads the Level scene additively, waits a few frames, unloads it; true when the window opened.</summary>
    public static bool LoadLevelForRateUs()
    {
        SceneManager.LoadScene("Level", LoadSceneMode.Additive);
        EngineHost.Run(0.1f);
        SceneManager.UnloadSceneAsync("Level");
        return SceneManager.GetSceneByName("RateUsWindow").isLoaded;
    }

    /// <summary>The player's tap on the window's Yes, No or Later button.</summary>
    public static void PressRateUs(string answer) =>
        UnityEngine.Object.FindObjectOfType<RateUsUIController>().GetComponentsInChildren<Button>()
            .First(b => string.Equals(b.name, answer, StringComparison.OrdinalIgnoreCase)).Press();
}
