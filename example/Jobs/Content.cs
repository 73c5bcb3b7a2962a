/*
 * Runs the bundle, balance and login loaders against a content server from the command line. Each
 * job builds its loader joined to a freshly built update panel and hooks the loader's static
 * completion event. It then calls CallInitialize and steps frames until that event fires or a stop
 * condition holds. While it waits, the panel's texts, slider and offline marker are read back
 * through EngineHost field access and printed whenever they change. Each job ends by printing the
 * outcome and the files under the persistent data folder, then unhooks its handlers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;

public static partial class Jobs
{
    /// <summary>content [server]: BundlesLoader with its panel: the bundle config, the manifest and, when the
    /// config's version differs from the cached one, the base bundles.</summary>
    public static void Content(string[] args)
    {
        if (!UseServer(args)) return;
        UpdateDataUIController panel = null;
        BundlesLoader loader = null;
        // The panel is built first and passed to BuildLoader, so the loader's _uiController field
        // points at the same panel that DescribePanel later reads.
        EngineHost.Build(() => loader = BuildLoader<BundlesLoader>(panel = BuildUpdatePanel()));
        bool? initialized = null, downloaded = null;
        // Nullable flags hold three states: null means the event has not fired yet, and true or
        // false is what it reported.
        Action<bool> onInitialized = connected => initialized = connected, onDownloaded = ok => downloaded = ok;
        BundlesLoader.OnBundleLoaderInitialized += onInitialized;
        AssetBundleManager.OnDownloadsDone += onDownloaded;
        loader.CallInitialize();
        // Also stops once the panel shows the config failure message, so a failed config load ends
        // the wait before the 15-second limit.
        Pump(() => initialized != null || PanelText(panel, "_message") == "Cant Load Config.", () => DescribePanel(panel));
        Console.WriteLine($"initialized: {initialized?.ToString() ?? "no"}, update required: {loader.IsUpdateRequared}");
        // The download wait runs only when all three hold. In any other case downloaded stays null
        // and the next line prints "none".
        if (initialized == true && loader.IsUpdateRequared && loader.ManifestInited)
            Pump(() => downloaded != null, () => DescribePanel(panel));
        Console.WriteLine($"downloads done: {downloaded?.ToString() ?? "none"}, config version: {loader.BundlesConfigVersion}, cached version: {loader.CachedVersion}");
        PrintFiles();
        // These events are static, so the handlers are removed here to keep these closures from
        // firing during later jobs in the same run.
        BundlesLoader.OnBundleLoaderInitialized -= onInitialized;
        AssetBundleManager.OnDownloadsDone -= onDownloaded;
    }

    /// <summary>balance [server]: BalanceLoader with its panel: the balance config and its files.</summary>
    public static void Balance(string[] args)
    {
        if (!UseServer(args)) return;
        UpdateDataUIController panel = null;
        BalanceLoader loader = null;
        EngineHost.Build(() => loader = BuildLoader<BalanceLoader>(panel = BuildUpdatePanel()));
        bool? loaded = null;
        Action<bool> onLoaded = ok => loaded = ok;
        BalanceLoader.OnBalanceLoaded += onLoaded;
        loader.CallInitialize();
        Pump(() => loaded != null, () => DescribePanel(panel));
        Console.WriteLine($"balance loaded: {loaded?.ToString() ?? "no"}, cached version: {PlayerPrefs.GetInt(BalanceLoader.DOWNLOADED_CONFIG_VERSION_KEY)}");
        PrintFiles();
        BalanceLoader.OnBalanceLoaded -= onLoaded;
    }

    /// <summary>login [server]: LoginManager with its panel: the bundle config, or the saved one.</summary>
    public static void Login(string[] args)
    {
        if (!UseServer(args)) return;
        UpdateDataUIController panel = null;
        LoginManager manager = null;
        EngineHost.Build(() => manager = BuildLoader<LoginManager>(panel = BuildUpdatePanel()));
        bool? initialized = null;
        Action<bool> onInitialized = connected => initialized = connected;
        LoginManager.OnLoginManagerInitialized += onInitialized;
        manager.CallInitialize();
        Pump(() => initialized != null || PanelText(panel, "_message") == "Cant Load Config.", () => DescribePanel(panel));
        Console.WriteLine($"login manager initialized: {initialized?.ToString() ?? "no"}, config version: {manager.BundlesConfigVersion}");
        PrintFiles();
        LoginManager.OnLoginManagerInitialized -= onInitialized;
    }

    /// <summary>The server from the command line, else the GAME_CONTENT_SERVER setting.</summary>
    static bool UseServer(string[] args)
    {
        // A command-line server overrides whatever ServerManager already holds. Without an
        // argument, the existing value (the GAME_CONTENT_SERVER setting) is used.
        if (args.Length > 0) ServerManager.ActiveServer = args[0];
        if (string.IsNullOrEmpty(ServerManager.ActiveServer))
            Console.WriteLine("no server: pass one (http://... or file:///...) or set GAME_CONTENT_SERVER");
        // False when neither source gave a server, and the caller then returns without building
        // anything.
        return !string.IsNullOrEmpty(ServerManager.ActiveServer);
    }

    /// <summary>The download panel: title, message, error and size texts, a progress slider, an offline marker.</summary>
    public static UpdateDataUIController BuildUpdatePanel()
    {
        // The field names drive both the child object names ("_title" becomes "title") and the
        // private fields filled through EngineHost.SetField.
        var panel = new GameObject("UpdateDataPanel").AddComponent<UpdateDataUIController>();
        foreach (var field in new[] { "_title", "_message", "_error", "_size" })
        {
            var text = new GameObject(field.TrimStart('_')).AddComponent<Text>();
            text.transform.SetParent(panel.transform);
            EngineHost.SetField(panel, field, text);
        }
        var slider = new GameObject("Progress").AddComponent<Slider>();
        slider.transform.SetParent(panel.transform);
        EngineHost.SetField(panel, "_progress", slider);
        // Created inactive, so DescribePanel reports offline False until the controller activates
        // it.
        var offline = new GameObject("Offline");
        offline.SetActive(false);
        offline.transform.SetParent(panel.transform);
        EngineHost.SetField(panel, "_offline", offline);
        return panel;
    }

    /// <summary>A loader (BundlesLoader, BalanceLoader or LoginManager) on its own object, joined to the panel.</summary>
    public static T BuildLoader<T>(UpdateDataUIController panel) where T : MonoBehaviour =>
        EngineHost.SetField(new GameObject(typeof(T).Name).AddComponent<T>(), "_uiController", panel);

    /// <summary>
    /// Precondition: the panel came from BuildUpdatePanel; any other value in the field fails the
    /// cast to Text.
    /// </summary>
    public static string PanelText(UpdateDataUIController panel, string field) => ((Text)EngineHost.GetField(panel, field)).text;

    public static string DescribePanel(UpdateDataUIController panel) =>
        $"panel {(panel.gameObject.activeSelf ? "shown" : "hidden")}: title '{PanelText(panel, "_title")}', message '{PanelText(panel, "_message")}', " +
        $"error '{PanelText(panel, "_error")}', size '{PanelText(panel, "_size")}', progress {((Slider)EngineHost.GetField(panel, "_progress")).value:F2}, " +
        $"offline {((GameObject)EngineHost.GetField(panel, "_offline")).activeSelf}";

    /// <summary>Steps frames in real time (downloads run on worker threads) until the condition holds or the
    /// seconds pass; prints the description each time it changes.</summary>
    public static bool Pump(Func<bool> until, Func<string> describe = null, float seconds = 15)
    {
        // Uses real time, not frame time, because the downloads progress on worker threads
        // regardless of frames.
        var clock = Stopwatch.StartNew();
        string shown = null;
        while (true)
        {
            // Because shown starts null, the first description is always printed; afterwards only
            // changes are printed.
            if (describe != null && describe() != shown) Console.WriteLine(shown = describe());
            // The condition is tested before the timeout, so a condition that holds at the
            // deadline still returns true.
            if (until()) return true;
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            EngineHost.Step();
            // The short sleep leaves time for worker threads between frames.
            Thread.Sleep(1);
        }
    }

    /// <summary>The files under the persistent data folder, with their sizes.</summary>
    static void PrintFiles()
    {
        string root = Application.persistentDataPath;
        Console.WriteLine("files in " + root + ":");
        // Lists files recursively, sorted by full path and shown relative to the root with their
        // byte length.
        foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f))
            Console.WriteLine($"  {Path.GetRelativePath(root, file)} ({new FileInfo(file).Length} bytes)");
    }
}
