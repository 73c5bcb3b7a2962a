/*
 * Downloads balance data as a coroutine at startup. It fetches a JSON config from the active
 * server's versioned balance folder and saves a local copy. When the config's version differs from
 * the one stored in PlayerPrefs, it downloads each listed file into persistent storage. Progress
 * and errors go to the UI controller, and success is judged only by whether a config is held,
 * exposed as Connected and broadcast through OnBalanceLoaded.
 */
using GALMEZA.Patterns;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

[Serializable]
public class BalanceConfig
{
    /// <summary>
    /// Compared with the value stored under DOWNLOADED_CONFIG_VERSION_KEY; any difference triggers
    /// a download of every entry in BalanceFiles.
    /// </summary>
    public int version;
    /// <summary>
    /// Names relative to the versioned server folder; each is saved under the same name in
    /// persistent data.
    /// </summary>
    public string[] BalanceFiles;
}

public class BalanceLoader : MonoBehaviour
{
    [SerializeField] private UpdateDataUIController _uiController;
    [SerializeField] private BalanceConfig _balanceConfig = null;

    public const string BUNDLE_FOLDER = "Balance";
    public const string BALANCE_VERSION = "11";

    private const string CONFIG = "BalanceConfig.txt";
    public const string CONFIG_SAVE_NAME = "_config.txt";
    public const string DOWNLOADED_CONFIG_VERSION_KEY = "BALANCE_CONFIG_VERSION";

    public const string DirectorySeparatorChar = "/";

    /// <summary>
    /// Editor context-menu helper that writes a one-file sample config as JSON to persistent data,
    /// deleting any existing file of that name first.
    /// </summary>
    [ContextMenu("Create Test Config")]
    public void CreateConfig()
    {
        var jsonBytes = Encoding.Default.GetBytes(JsonUtility.ToJson(new BalanceConfig()
        {
            version = 1,
            BalanceFiles = new[] { "BalanceUltimate.db" },
        }));

        var path = Application.persistentDataPath + DirectorySeparatorChar + "ContentManagerConfigTEST.txt";

        if (File.Exists(path))
        {
            File.Delete(path);
        }

        Debug.Log(path);

        using (var stream = File.Create(path))
        {
            stream.Write(jsonBytes, 0, jsonBytes.Length);
        }
    }

    public static string SERVER_PATH => ServerManager.ActiveServer;
    /// <summary>
    /// With active server S this yields S/Android/, then the package id, then Balance/11/, so
    /// CONFIG and each file name are appended directly without another separator.
    /// </summary>
    public static string FINAL_BALANCE_PATH => ServerManager.ActiveServer + "/Android/" + "com.solmera.survival_island_evolve_clans" + "/" + BUNDLE_FOLDER + DirectorySeparatorChar + BALANCE_VERSION + DirectorySeparatorChar;

    /// <summary>
    /// Reused by CallInitialize so repeated calls hand StartCoroutine the same enumerator instead
    /// of beginning a fresh Initialize run.
    /// </summary>
    private IEnumerator _initialize;
    public static event Action<string> OnBalanceLoad;

    public void CallInitialize()
    {
        if (_initialize == null) _initialize = Initialize();
        StartCoroutine(_initialize);
    }

    public IEnumerator Initialize()
    {
        _uiController.SetTitle(Localization.GetTip("Checking internet connection."));
        _uiController.SetMessage(string.Empty);

        // Raised before any download, passing the constant balance version.
        OnBalanceLoad?.Invoke(BALANCE_VERSION);

        yield return Base.WWWLoad(FINAL_BALANCE_PATH + CONFIG, (float progress) =>
        {
            _uiController.UpdateProgress(progress);
        },
        (error) =>
        {
            _uiController.SetActive(true);
            _uiController.SetError(error);

            Debug.LogError("[BalanceLoader] -> LoadingConfigError: " + error);
        },
        (string data) =>
        {
            try
            {
                // If parsing throws, this assignment never happens and _balanceConfig keeps
                // whatever it held before.
                _balanceConfig = JsonUtility.FromJson<BalanceConfig>(data);

                if (_balanceConfig != null)
                {
                    string json = JsonUtility.ToJson(_balanceConfig); // json it to avoid incorrect data in file

                    // Each char is narrowed to one byte, and the saved copy overwrites the
                    // previous one.
                    Base.SaveFile(json.Select(c => (byte)c).ToArray(), Application.persistentDataPath + "/" + CONFIG, Base.SaveMode.Rewrite);
                }
            }
            catch
            {
                // Reached only when parsing or saving throws; an empty payload and a damaged one
                // are logged differently.
                if (string.IsNullOrEmpty(data))
                    Debug.LogError("[BalanceLoader] -> Data Lost!");
                else Debug.LogError("[BalanceLoader] -> Data damaged! \n" + data);
            }
        });

        // Failure only updates the title and log; the method keeps running and reports the result
        // at the end.
        if (_balanceConfig == null)
        {
            _uiController.SetTitle("Fail to load config!");
            Debug.LogError("[BalanceLoader] -> Config loading failed!");
        }

        // Connected is tested first, so the version is read only when a config exists; GetInt
        // returns 0 for a missing key, so a first run with any nonzero version downloads.
        if (Connected && _balanceConfig.version != PlayerPrefs.GetInt(DOWNLOADED_CONFIG_VERSION_KEY))
        {
            // Null names and names that resolve outside the data folder are skipped, and the loop
            // moves on to the next file. A failed download keeps the old version, so the next start
            // downloads again.
            var failed = false;
            for (var index = 0; index < _balanceConfig.BalanceFiles.Length; index++)
            {
                var key = _balanceConfig.BalanceFiles[index];
                if (key == null)
                {
                    Debug.LogError("[BalanceLoader] -> Incredable strange thing. Balance data.");
                    continue;
                }

                var savePath = Application.persistentDataPath + Path.DirectorySeparatorChar + key;
                if (!IsInsideFolder(Application.persistentDataPath, savePath))
                {
                    Debug.LogError("[BalanceLoader] -> Invalid balance file name: " + key);
                    continue;
                }

                // Each file is awaited before the next starts, so downloads run one at a time.
                yield return Base.WWWLoad(FINAL_BALANCE_PATH + key, (float progress) =>
                {
                    // Overall progress: with 4 files, index 1 at half progress reports (1 + 0.5) /
                    // 4 = 0.375.
                    _uiController.UpdateProgress((index + progress) / _balanceConfig.BalanceFiles.Length);
                },
                (error) =>
                {
                    failed = true;
                    _uiController.SetError(error);
                    Debug.LogError("[BalanceLoader] -> LoadingBundleError: " + key + " Error: " + error);
                },
                (byte[] data) =>
                {
                    Debug.LogError("[BalanceLoader] -> Loaded: " + key);
                    Base.SaveFile(data, savePath, Base.SaveMode.Rewrite);
                });
            };
            if (!failed) PlayerPrefs.SetInt(DOWNLOADED_CONFIG_VERSION_KEY, _balanceConfig.version);
        }

        _uiController.SetTitle(Connected ? "Download Complete" : "Unable to connect to the internet");
        // The UI stays visible only when no config was obtained.
        _uiController.gameObject.SetActive(!Connected);

        // Listeners learn whether a config exists, not whether every file downloaded.
        OnBalanceLoaded?.Invoke(Connected);
    }

    public bool Connected => _balanceConfig != null;
    public static event Action<bool> OnBalanceLoaded;

    /// <summary>
    /// Both paths are made absolute, which resolves .. segments, and the base gets exactly one
    /// trailing separator, so a sibling folder such as data2 does not pass for data; a key like
    /// ../x resolves outside and fails.
    /// </summary>
    private static bool IsInsideFolder(string baseFolder, string path)
    {
        var fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
    }

    /// <summary>
    /// Polls the request once per frame, then either logs the error or saves the bytes to savePath
    /// plus saveName, which are joined with no separator; the request is disposed on both paths.
    /// </summary>
    public IEnumerator DownloadProjectProperties(string finalUrl, string savePath, string saveName)
    {
        Debug.Log(string.Format("[BalanceLoader] Download {0} started", finalUrl));

        var download = new WWW(finalUrl);

        while (!download.isDone)
        {
            yield return null;
        }

        if (download.error != null)
        {
            Debug.LogError("[BalanceLoader] ERROR " + finalUrl + " " + download.error);
            download.Dispose();
            yield break;
        }

        Base.SaveFile(download.bytes, savePath + saveName, Base.SaveMode.Rewrite);
        download.Dispose();

        Debug.Log(string.Format("[BalanceLoader] Download {0} finished", finalUrl));
    }
}
