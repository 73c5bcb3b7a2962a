/*
 * Loads the game's scenes through SceneLoader once BundlesLoader has initialized against the
 * server. GameScene can come only from a bundle, so the scene loads depend on that initialization.
 * Each scene load is pumped until its callback fires and SceneLoader is idle, with the loader's
 * panel state printed on change. It ends by checking that PortableWindow appears once its own
 * scene loads.
 */
using System;
using System.Linq;
using GALMEZA.Reusable.SceneLoader;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Jobs
{
    /// <summary>scenes [server]: BundlesLoader initializes, then SceneLoader loads MenuScene and then GameScene (only in
    /// a bundle on the server), with the scenes SceneLoaderReferencies adds.</summary>
    public static void Scenes(string[] args)
    {
        if (!UseServer(args)) return;
        RegisterGameScenes();
        BundlesLoader loader = null;
        EngineHost.Build(() => loader = BuildLoader<BundlesLoader>(BuildUpdatePanel()));
        bool initialized = false;
        // Any result, success or failure, ends the wait.
        Action<bool> onInitialized = _ => initialized = true;
        BundlesLoader.OnBundleLoaderInitialized += onInitialized;
        loader.CallInitialize();
        // The result is ignored, so the scene loads are tried even if initialization timed out.
        Pump(() => initialized);
        BundlesLoader.OnBundleLoaderInitialized -= onInitialized;
        UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => Console.WriteLine("scene loaded: " + scene.name);
        SceneManager.sceneLoaded += onLoaded;
        foreach (var scene in new[] { "MenuScene", "GameScene" })
        {
            bool done = false;
            Console.WriteLine("SceneLoader.Loading " + scene);
            // Jobs is static, so the loader's MonoBehaviour hosts the coroutine.
            loader.StartCoroutine(SceneLoader.Loading(scene, () => done = true));
            // Needs both the completion callback and an idle SceneLoader, so the next load never
            // starts while the queue is still busy.
            if (!Pump(() => done && !SceneLoader.IsActive, DescribeSceneLoader)) Console.WriteLine(scene + " did not load");
        }
        Console.WriteLine($"PortableWindow.Instance before its scene: {(PortableWindow.Instance == null ? "null" : "found")}");
        Pump(() => PortableWindow.HasInstance);
        Console.WriteLine($"PortableWindow.Instance after: {PortableWindow.Instance.name} from scene {PortableWindow.Instance.gameObject.scene.name}");
        SceneManager.sceneLoaded -= onLoaded;
    }

    /// <summary>Stands for a game class that lives in a scene of its own (named like it), reached through Portable.</summary>
    public class PortableWindow : GALMEZA.Patterns.Portable<PortableWindow> { }

    static string DescribeSceneLoader()
    {
        var loader = UnityEngine.Object.FindObjectOfType<SceneLoader>();
        // Before loadingScene loads there is no SceneLoader to describe.
        if (loader == null) return "loadingScene not loaded";
        var panel = (GameObject)EngineHost.GetField(loader, "Panel");
        return $"loading panel {(panel.activeSelf ? "shown" : "hidden")}, progress {loader.loadingProgress.value:F2}, " +
               $"queue [{string.Join(", ", loader._scenesToLoad.Select(e => e.sceneName))}]";
    }

    /// <summary>The game's scenes as the build holds them: MenuScene, Weather, GlobalMap, UseManager, PortableWindow and
    /// loadingScene (SceneLoader with its panel and progress slider, SceneLoaderReferencies); GameScene only in a bundle.</summary>
    public static void RegisterGameScenes()
    {
        // Set before registering, so the scene name matches the class name that Portable looks up.
        PortableWindow.Name = nameof(PortableWindow);
        EngineHost.RegisterScene(PortableWindow.Name, () => new GameObject(PortableWindow.Name).AddComponent<PortableWindow>());
        foreach (var name in new[] { "MenuScene", "Weather", "GlobalMap", "UseManager" })
            EngineHost.RegisterScene(name, () => new GameObject(name));
        // Registered with inBuild false, which leaves GameScene reachable only through the
        // server's bundle.
        EngineHost.RegisterScene("GameScene", () => new GameObject("GameScene"), inBuild: false);
        EngineHost.RegisterScene(SceneLoader.Name, () =>
        {
            var sceneLoader = new GameObject("SceneLoader").AddComponent<SceneLoader>();
            var panel = new GameObject("Panel");
            panel.transform.SetParent(sceneLoader.transform);
            EngineHost.SetField(sceneLoader, "Panel", panel);
            sceneLoader.loadingProgress = new GameObject("Progress").AddComponent<Slider>();
            sceneLoader.loadingProgress.transform.SetParent(panel.transform);
            new GameObject("SceneLoaderReferencies").AddComponent<SceneLoaderReferencies>();
        });
    }
}
