/*
 * Fetches a bundle config JSON from the active server's versioned bundle folder and falls back to
 * the copy saved in persistent data when the download or parse fails. Once a config is held, it
 * downloads the asset bundle manifest and, if the config version differs from the one cached in
 * PlayerPrefs, queues the base bundles. CallInitialize points AssetBundleManager at the bundle URL
 * and runs Initialize, which chains WaitForConfig and InitializeManifest. Each of these coroutines
 * is kept in a field, so a second caller polls the running one instead of starting another. A
 * successful download report from AssetBundleManager writes the config version to PlayerPrefs.
 */
using AssetBundles;
using GALMEZA.Portable.Singletons;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class BundlesLoader : SingletonMonoBehaviour<BundlesLoader>
{
    [SerializeField]
    private UpdateDataUIController _uiController;

    private BundlesConfig _bundlesConfig;

    public const string BUNDLES_FOLDER = "Bundles";
    public const string BUNDLES_VERSION = "26";
    private const string BUNDLES_CONFIG = "BundlesConfig.txt";
    public const string CONFIG_SAVE_NAME = "_config.txt";
    public const string DOWNLOADED_CONFIG_VERSION_KEY = "BUNDLES_CONFIG_VERSION";
    public const string DirectorySeparatorChar = "/";

    /// <summary>
    /// Running Initialize coroutine; CallInitialize reuses it while set, and Initialize clears it
    /// at its end.
    /// </summary>
    private IEnumerator _initialize;
    /// <summary>
    /// Non-null only while InitializeManifest runs, which clears it on every exit path; Initialize
    /// and WaitForManifest check it before starting another manifest load.
    /// </summary>
    public IEnumerator _initManifest;
    /// <summary>
    /// Same pattern for InitializeConfig: set only while a config load is in progress, so
    /// WaitForConfig polls instead of starting a parallel request.
    /// </summary>
    public IEnumerator _initializeConfig;

    /// <summary>
    /// Reports 0 until a config has been loaded.
    /// </summary>
    public int BundlesConfigVersion
    {
        get
        {
            if (_bundlesConfig == null)
            {
                return 0;
            }
            return _bundlesConfig.version;
        }
    }

    /// <summary>
    /// True once any config is held, whether it came from the server or from the saved file.
    /// </summary>
    public bool Connected
    {
        get
        {
            return _bundlesConfig != null;
        }
    }

    public bool ManifestInited
    {
        get
        {
            return AssetBundleManager.AssetBundleManifestObject != null;
        }
    }

    /// <summary>
    /// Example: with BUNDLES_VERSION "26" the path ends in "Bundles/26/", so the config, manifest
    /// and bundles are all read from one folder per bundle version.
    /// </summary>
    public static string FINAL_BUNDLES_PATH
    {
        get
        {
            return ServerManager.ActiveServer + "/Android/com.example.islandgame/" + BUNDLES_FOLDER + "/" + BUNDLES_VERSION + "/";
        }
    }

    #region Debug
    /// <summary>
    /// Editor menu helper that writes the current config as JSON to the same persistent file
    /// InitializeConfig falls back to, deleting any existing file first.
    /// </summary>
    [ContextMenu("Create Test Config")]
    public void CreateConfig()
    {
        byte[] data = System.Text.Encoding.Default.GetBytes(JsonUtility.ToJson(_bundlesConfig));
        string file = Application.persistentDataPath + "/" + BUNDLES_CONFIG;
        if (File.Exists(file))
        {
            File.Delete(file);
        }
        Debug.Log(file);
        FileStream fs = File.Create(file);
        fs.Write(data, 0, data.Length);
        fs.Dispose();
    }

    /// <summary>
    /// Clearing the config makes the next WaitForConfig load it again.
    /// </summary>
    [ContextMenu("Null Config")]
    public void DisposeConfig()
    {
        _bundlesConfig = null;
    }
    #endregion

    public static event Action<string> OnBundlesLoad;

    public void CallInitialize()
    {
        Debug.Log("[BundleLoader] -> Initialize!");

        if (OnBundlesLoad != null)
        {
            OnBundlesLoad(BUNDLES_VERSION);
        }

        // Points AssetBundleManager at this loader's versioned bundle folder before any download
        // starts.
        AssetBundleManager.SetSourceAssetBundleURL(FINAL_BUNDLES_PATH);

        if (_initialize == null)
        {
            _initialize = Initialize();
        }
        StartCoroutine(_initialize);
    }

    /// <summary>
    /// Version of the last config whose bundle downloads reported success; PlayerPrefs.GetInt
    /// returns 0 when the key was never written.
    /// </summary>
    public int CachedVersion
    {
        get
        {
            return PlayerPrefs.GetInt(DOWNLOADED_CONFIG_VERSION_KEY);
        }
        set
        {
            PlayerPrefs.SetInt(DOWNLOADED_CONFIG_VERSION_KEY, value);
        }
    }

    /// <summary>
    /// False when no config is loaded; otherwise any difference counts, e.g. config 27 against
    /// cached 26, or a first run with cached 0 against config 26.
    /// </summary>
    public bool IsUpdateRequared
    {
        get
        {
            if (_bundlesConfig == null)
            {
                Debug.LogWarning("Requare Bundles Congfig First");
                return false;
            }
            Debug.Log(_bundlesConfig.version + " " + CachedVersion);
            return _bundlesConfig.version != CachedVersion;
        }
    }

    /// <summary>
    /// The subscription follows the enabled state, so a disabled loader does not record versions.
    /// </summary>
    private void OnEnable()
    {
        AssetBundleManager.OnDownloadsDone += OnBundlesDownloaded;
    }

    private void OnDisable()
    {
        AssetBundleManager.OnDownloadsDone -= OnBundlesDownloaded;
    }

    /// <summary>
    /// Only success records the version; after a failure the cached value is unchanged, so
    /// IsUpdateRequared stays true on the next start.
    /// </summary>
    private void OnBundlesDownloaded(bool isSuccess)
    {
        if (isSuccess)
        {
            CachedVersion = _bundlesConfig.version;
        }
    }

    #region BaseBundles
    /// <summary>
    /// Queues every base bundle named in the config with AssetBundleManager and skips null entries;
    /// Initialize calls it only once the manifest is present.
    /// </summary>
    private void InitializeBaseBundles()
    {
        for (int i = 0; i < _bundlesConfig.BaseBundles.Length; i++)
        {
            var item = _bundlesConfig.BaseBundles[i];
            if (item == null)
            {
                Debug.LogError("[BundlesLoader] -> Incredable strange thing. Balance data.");
                continue;
            }
            AssetBundleManager.LoadAssetBundle(item);
        }
    }
    #endregion

    #region Manager
    /// <summary>
    /// The config must come first because the manifest bundle name and its cache version are read
    /// from it.
    /// </summary>
    public IEnumerator Initialize()
    {
        _uiController.SetActive(true);
        _uiController.SetStateOffline(false);
        _uiController.SetTitle(Localization.GetTip("Checking internet connection."));
        _uiController.SetMessage(string.Empty);

        // If neither the server nor the saved file yields a config, WaitForConfig keeps retrying
        // and this coroutine does not continue.
        yield return WaitForConfig();

        // Skipped when another manifest load is already running, so ManifestInited below may still
        // be false.
        if (Connected && _initManifest == null)
        {
            _initManifest = InitializeManifest();
            yield return _initManifest;
        }

        // Without a manifest the base bundles are not queued, and the panel is left showing the
        // failure.
        if (IsUpdateRequared)
        {
            if (ManifestInited)
            {
                InitializeBaseBundles();
            }
            else
            {
                _uiController.SetTitle("Critical update failed.");
                _uiController.SetMessage("You should connect to dowload content.");
                _uiController.SetActive(true);
            }
        }

        // Cleared before raising the event, so a handler calling CallInitialize gets a fresh run.
        _initialize = null;
        if (OnBundleLoaderInitialized != null)
        {
            OnBundleLoaderInitialized(Connected);
        }
    }

    public static event Action<bool> OnBundleLoaderInitialized;

    /// <summary>
    /// Shows or hides the panel and replaces its title; the default empty string clears the title.
    /// </summary>
    public void SetActivePanel(bool state, string extraData = "")
    {
        _uiController.SetActive(state);
        _uiController.SetTitle(extraData);
    }

    public void SetActiveMessage(bool state, string extraData = "")
    {
        _uiController.SetActive(state);
        _uiController.SetMessage(extraData);
    }

    /// <summary>
    /// Waits for a config without triggering a load itself, maps the scene to its bundle through
    /// PossibleScenes and asks AssetBundleManager to load it; e.g. a scene "Island" with no entry
    /// loads bundle "island".
    /// </summary>
    public IEnumerator LoadSceneAnync(string sceneName, LoadSceneMode mode, UnityAction cancelAction = null)
    {
        while (_bundlesConfig == null)
        {
            yield return null;
        }

        string bundle = string.Empty;
        Pair found = _bundlesConfig.PossibleScenes.FirstOrDefault(x => x.key == sceneName);
        if (found != null)
        {
            bundle = found.value;
        }
        else
        {
            bundle = sceneName.ToLower();
        }
        // Mapped values are lowercased too, so both paths yield a lowercase bundle name.
        bundle = bundle.ToLower();

        AssetBundleManager.LoadLevelAsync(bundle, sceneName, mode == LoadSceneMode.Additive);
    }
    #endregion

    #region Initialize
    /// <summary>
    /// Loads the manifest bundle through Unity's cache keyed by the config version: a new version
    /// forces a download, while the same version reuses the cached copy.
    /// </summary>
    private IEnumerator InitializeManifest()
    {
        yield return WaitForConfig();
        SetActivePanel(true, "Loading manifest.");

        string fullURL = AssetBundleManager.BaseDownloadingURL + _bundlesConfig.ManifestBundlesName;
        WWW readCache = WWW.LoadFromCacheOrDownload(fullURL, _bundlesConfig.version);
        // Loops until the request is done or reports an error, pushing progress to the UI after
        // each frame.
        while (!readCache.isDone && string.IsNullOrEmpty(readCache.error))
        {
            yield return null;
            _uiController.UpdateProgress(readCache.progress);
        }

        if (!string.IsNullOrEmpty(readCache.error))
        {
            Debug.LogError("[BundlesLoader] -> InitializeManifest Error " + readCache.error + " " + readCache.url);
            _uiController.SetError(readCache.error);
            _uiController.UpdateProgress(0f);
            readCache.Dispose();
            // Clearing the field on each exit lets WaitForManifest or a later Initialize try
            // again.
            _initManifest = null;
            yield break;
        }

        AssetBundle assetBundle = readCache.assetBundle;
        if (assetBundle == null)
        {
            Debug.LogError("[BundlesLoader] -> AssetBundle Not Found!" + fullURL);
            readCache.Dispose();
            _initManifest = null;
            yield break;
        }

        AssetBundleRequest request = assetBundle.LoadAssetAsync("assetbundlemanifest", typeof(AssetBundleManifest));
        while (!request.isDone)
        {
            yield return null;
        }

        // A missing manifest is only logged; the cast then yields null, so ManifestInited stays
        // false.
        if (!(request.asset is AssetBundleManifest))
        {
            Debug.LogError("[BundlesLoader] -> :" + fullURL + ": Manifest not foung in bunle " + assetBundle.name);
        }

        AssetBundleManager.AssetBundleManifestObject = request.asset as AssetBundleManifest;
        SetActivePanel(false, "Loading manifest finished.");
        readCache.Dispose();
        _initManifest = null;
    }

    /// <summary>
    /// Retries the manifest load until AssetBundleManager holds one, and polls while an attempt
    /// started elsewhere is in flight.
    /// </summary>
    private IEnumerator WaitForManifest()
    {
        while (AssetBundleManager.AssetBundleManifestObject == null)
        {
            if (_initManifest == null)
            {
                Debug.LogWarning("[BundleLoader] -> Try to get manifest;");
                _initManifest = InitializeManifest();
                yield return _initManifest;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// The server copy wins; a parsed server config is saved over the local file so a later offline
    /// start can fall back to it.
    /// </summary>
    private IEnumerator InitializeConfig()
    {
        SetActivePanel(true, "Waiting for config data...");

        yield return GALMEZA.Patterns.Base.WWWLoad(FINAL_BUNDLES_PATH + BUNDLES_CONFIG,
           // When progress changed.
           progress => { _uiController.UpdateProgress(progress); },
           // When Error message.
           error =>
           {
               _uiController.SetError(error);
               Debug.LogError("[BundlesLoader] -> LoadingConfigError: " + error);
               _bundlesConfig = null;
           },
           // When data Loaded.
           data =>
           {
               try
               {
                   _bundlesConfig = JsonUtility.FromJson<BundlesConfig>(data);
               }
               catch
               {
                   _bundlesConfig = null;
                   if (string.IsNullOrEmpty(data))
                   {
                       Debug.LogError("[BundlesLoader] -> Data Lost!");
                   }
                   else
                   {
                       Debug.LogError("[BundlesLoader] -> Data damaged! \n" + data);
                   }
               }
           });

        if (_bundlesConfig != null)
        {
            var config = JsonUtility.ToJson(_bundlesConfig);
            GALMEZA.Patterns.Base.SaveFile(config.Select(x => (byte)x).ToArray(), Application.persistentDataPath + "/" + BUNDLES_CONFIG, GALMEZA.Patterns.Base.SaveMode.Rewrite);
            _uiController.SetSizeText(_bundlesConfig.Size);
        }

        // Download or parse failed, so the last saved config is read instead.
        if (_bundlesConfig == null)
        {
            _bundlesConfig = JsonUtility.FromJson<BundlesConfig>(GALMEZA.Patterns.Base.LoadFile(Application.persistentDataPath + "/" + BUNDLES_CONFIG));
        }

        // Still null means neither source worked; once the field below is cleared, WaitForConfig
        // starts another attempt.
        if (_bundlesConfig == null)
        {
            _uiController.SetMessage("Cant Load Config.");
            Debug.LogError("[BundlesLoader] -> Cant Load Config! ");
        }
        _initializeConfig = null;
    }

    private IEnumerator WaitForConfig()
    {
        while (_bundlesConfig == null)
        {
            if (_initializeConfig == null)
            {
                _initializeConfig = InitializeConfig();
                yield return _initializeConfig;
            }
            else
            {
                yield return null;
            }
        }
    }
    #endregion

    /// <summary>
    /// Byte-wise comparison that logs the first differing index; arrays of different lengths are
    /// unequal and nothing is logged.
    /// </summary>
    public bool IsEqual(byte[] a, byte[] b)
    {
        if (a.Length != b.Length)
        {
            return false;
        }
        for (int i = 0; i < a.Length; ++i)
        {
            if (a[i] != b[i])
            {
                Debug.Log("IT ISNT OK " + i);
                return false;
            }
        }
        Debug.Log("ITS OK");
        return true;
    }
}
