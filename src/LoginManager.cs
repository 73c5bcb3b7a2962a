/*
 * Loads the bundle config JSON from the server's versioned bundle folder and falls back to the
 * copy saved in persistent data. Once a config is held, it raises OnLoginManagerInitialized.
 * CallInitialize sets AssetBundleManager's source URL and runs Initialize, which only waits for
 * the config and does not load the manifest or base bundles. The config coroutine is kept in a
 * field, so concurrent waiters share one load. LoginManagerData carries a single ads chance value.
 */
using AssetBundles;
using GALMEZA.Portable.Singletons;
using GALMEZA.Reusable;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class LoginManagerData
{
    public float adsChance;
}

public class LoginManager : SingletonMonoBehaviour<LoginManager>
{
    //--------------------------------CONFIG---------------------------------------
    // Bundles folder
    public const string BUNDLES_FOLDER = "Bundles";
    public const string BUNDLES_VERSION = "26";

    private const string BUNDLES_CONFIG = "BundlesConfig.txt";
    public const string DirectorySeparatorChar = "/";
    //-------------------------
    [SerializeField]
    private UpdateDataUIController _uiController;

    /// <summary>
    /// Null until a config is parsed from the server or the saved file; Connected and
    /// BundlesConfigVersion both read it.
    /// </summary>
    private BundlesConfig _bundlesConfig;

    /// <summary>
    /// Assigned by the first CallInitialize and not reset by Initialize, so each later call passes
    /// this same enumerator to StartCoroutine.
    /// </summary>
    private IEnumerator _initialize;
    /// <summary>
    /// Non-null only while InitializeConfig runs, so WaitForConfig polls it instead of starting a
    /// second load.
    /// </summary>
    public IEnumerator _initializeConfig;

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
    /// True whenever a config is held, including one read back from the saved file.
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
    /// Example: with version "26" the folder ends in "Bundles/26/", and the config file is read
    /// from there.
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
    /// Editor menu helper that writes the current config as JSON to the fallback file, deleting any
    /// existing file first.
    /// </summary>
    [ContextMenu("Create Test Config")]
    public void CreateConfig()
    {
        String BundlesConfigStr = JsonUtility.ToJson(_bundlesConfig);
        byte[] data = System.Text.Encoding.Default.GetBytes(BundlesConfigStr);
        String file = Application.persistentDataPath + "/" + BUNDLES_CONFIG;
        if (File.Exists(file))
        {
            File.Delete(file);
        }
        Debug.Log(file);
        FileStream fs = File.Create(file);
        fs.Write(data, 0, data.Length);
        fs.Dispose();
    }

    [ContextMenu("Null Config")]
    public void DisposeConfig()
    {
        _bundlesConfig = null;
    }
    #endregion

    public static event Action<string> OnBundlesLoad;

    /// <summary>
    /// Raises OnBundlesLoad with the version string, then sets the source URL before the coroutine
    /// starts.
    /// </summary>
    public void CallInitialize()
    {
        Debug.Log("[BundleLoader] -> Initialize!");

        if (OnBundlesLoad != null)
        {
            OnBundlesLoad(BUNDLES_VERSION);
        }

        // Set Source Url
        AssetBundleManager.SetSourceAssetBundleURL(FINAL_BUNDLES_PATH);

        if (_initialize == null)
        {
            _initialize = Initialize();
        }
        StartCoroutine(_initialize);
    }

    /// <summary>
    /// Always reports false here.
    /// </summary>
    public bool IsUpdateRequared
    {
        get
        {
            return false;
        }
    }

    #region BaseBundles
    /// <summary>
    /// Queues each non-null base bundle name from the config with AssetBundleManager; a config must
    /// already be loaded.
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
    /// Finishes only after WaitForConfig returns with a config held, then reports Connected to the
    /// event's subscribers.
    /// </summary>
    public IEnumerator Initialize()
    {
        yield return WaitForConfig();
        if (OnLoginManagerInitialized != null)
        {
            OnLoginManagerInitialized(Connected);
        }
    }

    public static event Action<bool> OnLoginManagerInitialized;

    #endregion

    #region Initialize
    IEnumerator InitializeConfig()
    {
        // The three callbacks report progress, record a failure, or parse the JSON; a parse
        // exception leaves the config null.
        yield return GALMEZA.Patterns.Base.WWWLoad(FINAL_BUNDLES_PATH + BUNDLES_CONFIG,
           // When progress changed.
           progress => { _uiController.UpdateProgress(progress); },
           // When Error message.
           error =>
           {
               _uiController.SetError(error);
               Debug.LogError("[BulanceLoader] -> LoadingConfigError: " + error);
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
                   if (String.IsNullOrEmpty(data))
                   {
                       Debug.LogError("[BundlesLoader] -> Data Lost!");
                   }
                   else
                   {
                       Debug.LogError("[BundlesLoader] -> Data damaged! \n" + data);
                   }
               }
           });


        // A freshly downloaded config is saved over the local copy so a later offline start can
        // use it.
        if (_bundlesConfig != null)
        {
            var config = JsonUtility.ToJson(_bundlesConfig);
            GALMEZA.Patterns.Base.SaveFile(config.Select(x=> (byte)x).ToArray(),  Application.persistentDataPath + "/" + BUNDLES_CONFIG, GALMEZA.Patterns.Base.SaveMode.Rewrite);
            _uiController.SetSizeText(_bundlesConfig.Size);
        }

        // Offline or parse failure: reads the last saved config instead.
        if (_bundlesConfig == null)
        {
            _bundlesConfig = JsonUtility.FromJson<BundlesConfig>(GALMEZA.Patterns.Base.LoadFile(Application.persistentDataPath + "/" + BUNDLES_CONFIG));
        }

        // Still null means neither source worked; once the field is cleared, WaitForConfig starts
        // another attempt.
        if (_bundlesConfig == null)
        {
            _uiController.SetMessage("Cant Load Config.");
            Debug.LogError("[BundlesLoader] -> Cant Load Config! ");
        }
        _initializeConfig = null;

    }

    /// <summary>
    /// Returns only when a config exists, running InitializeConfig again each time an attempt ends
    /// without one.
    /// </summary>
    IEnumerator WaitForConfig()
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
