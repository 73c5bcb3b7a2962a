/*
 * Keeps Firebase Remote Config values available offline. At start it loads the key/value pairs
 * last saved to an XML file in persistent data, applies them as defaults and then fetches from the
 * server. A successful fetch is activated and every key is written back to that file, while a
 * failed fetch reapplies the defaults. GetString reads live values when Remote Config holds any
 * keys and the local defaults dictionary otherwise.
 */
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class FirebaseRemoteConfigController : GALMEZA.Patterns.Singleton<FirebaseRemoteConfigController>
{
    /// <summary>
    /// Pending fetch; Fetch does nothing while it is set, and OnFetchComplete clears it.
    /// </summary>
    private Task _fetch;
    public Pair[] SettedPairs;
    public static Action OnFetchCompleteHandler;
    public const string SAVE_PATH = "/RemoteConfig";

    private static Dictionary<string, object> _defaultsValues = new Dictionary<string, object>();

    /// <summary>
    /// True once Remote Config has keys or defaults were loaded into the dictionary.
    /// </summary>
    public static bool IsInited
    {
        get
        {
            return FirebaseRemoteConfig.Keys.Any() || _defaultsValues.Any();
        }
    }

    private void Start()
    {
        SetDefaults();
        Fetch();
    }

    private void Fetch()
    {
        if (_fetch != null)
        {
            return;
        }
        // A zero cache expiration asks the server for fresh values instead of reusing cached ones.
        _fetch = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        _fetch.ContinueWith(OnFetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
    }

    public static string GetString(string key)
    {
        if (FirebaseRemoteConfig.Keys.Any())
        {
            return FirebaseRemoteConfig.GetValue(key, null).StringValue;
        }
        // The dictionary indexer throws KeyNotFoundException for an absent key, and the cast
        // yields null when the stored value is not a string.
        return _defaultsValues[key] as string;
    }

    /// <summary>
    /// Saved values take precedence; with no file, the current dictionary is applied, which stays
    /// empty unless Load filled it earlier.
    /// </summary>
    private void SetDefaults()
    {
        if (!Load())
        {
            Debug.LogWarning("[RemoteConfig] ->  Settings Defaults");
            FirebaseRemoteConfig.SetDefaults(_defaultsValues);
        }
        Log();
    }

    /// <summary>
    /// Runs as a task continuation on the main thread, which Save and SetDefaults need.
    /// </summary>
    private void OnFetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("[RemoteConfig] -> Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("[RemoteConfig] -> Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("[RemoteConfig] -> Fetch completed successfully!");
        }

        // The task state above is only logged; the action taken depends on LastFetchStatus.
        switch (FirebaseRemoteConfig.Info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                FirebaseRemoteConfig.ActivateFetched();
                Save();
                Debug.Log("[RemoteConfig] Remote data loaded and ready.");
                Log();
                break;
            case LastFetchStatus.Failure:
                switch (FirebaseRemoteConfig.Info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("[RemoteConfig] Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("[RemoteConfig] Fetch throttled until " + FirebaseRemoteConfig.Info.ThrottledEndTime);
                        break;
                }
                // Reapplies the saved values as defaults, so GetString still has data after a
                // failed fetch.
                SetDefaults();
                break;
            case LastFetchStatus.Pending:
                Debug.Log("[Remote Config] Latest Fetch call still pending.");
                break;
        }
        _fetch = null;
    }

    [ContextMenu("Log Keys")]
    private void Log()
    {
        Debug.Log("[RemoteConfig] -> Keys Count: " + FirebaseRemoteConfig.Keys.Count());
        foreach (string key in FirebaseRemoteConfig.Keys)
        {
            Debug.Log(key + " " + FirebaseRemoteConfig.GetValue(key, null).StringValue);
        }
    }

    /// <summary>
    /// Snapshots every active key as a string and overwrites the file; an empty key set leaves both
    /// the file and SettedPairs as they were.
    /// </summary>
    private void Save()
    {
        Debug.Log("[RemoteConfig] -> Save ");
        Pair[] pairs = new Pair[FirebaseRemoteConfig.Keys.Count()];
        int index = 0;
        foreach (string key in FirebaseRemoteConfig.Keys)
        {
            pairs[index] = new Pair(key, FirebaseRemoteConfig.GetValue(key, null).StringValue);
            index++;
        }
        if (pairs.Length == 0)
        {
            return;
        }
        SettedPairs = pairs;
        GALMEZA.Patterns.Base.XmlSerial.WriteXml<PairArray>(Application.persistentDataPath + SAVE_PATH, new PairArray(pairs), false);
        Log();
    }

    /// <summary>
    /// Returns false when no file exists; otherwise it replaces the defaults dictionary with the
    /// saved pairs and applies them, and a duplicate key in the file makes Dictionary.Add throw.
    /// </summary>
    private bool Load()
    {
        Debug.Log("[RemoteConfig] ->  File.Exists " + File.Exists(Application.persistentDataPath + SAVE_PATH));
        if (!File.Exists(Application.persistentDataPath + SAVE_PATH))
        {
            return false;
        }
        PairArray saved = GALMEZA.Patterns.Base.XmlSerial.ReadXml<PairArray>(Application.persistentDataPath + SAVE_PATH);
        SettedPairs = saved.pairs;
        Dictionary<string, object> values = new Dictionary<string, object>();
        foreach (Pair pair in saved.pairs)
        {
            values.Add(pair.key, pair.value);
        }
        _defaultsValues = values;
        FirebaseRemoteConfig.SetDefaults(values);
        return true;
    }
}
