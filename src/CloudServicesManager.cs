/*
 * Wraps Google Play saved games. Values are turned into bytes and written as snapshots named after
 * their key, and loads are matched back to callers by snapshot title. LoadData stores a callback
 * under the key in waitForLoad and asks for that snapshot. KeyLoaded, hooked to the load event
 * while the component is enabled, runs and then removes the callback whose key equals the loaded
 * title. HasData and LoadAvalibleData work from the list of available saves, which must be fetched
 * before titles can be checked. Saves and list loads return at once when the connection is not
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Portable.Singletons;
using SA.Common.Pattern;
using UnityEngine;

public class CloudServicesManager  : AutoSingletonMonoBehaviour<CloudServicesManager> {
    public override bool DontDestroy {
        get {
            return true;
        }
    }

    /// <summary>
    /// One pending callback per snapshot title; a second LoadData with the same key replaces the
    /// first callback, which a failed load leaves pending.
    /// </summary>
    public Dictionary<string, Action<GP_SpanshotLoadResult>> waitForLoad = new Dictionary<string, Action<GP_SpanshotLoadResult>>();

    public bool IsActive {
        get {
            return GooglePlayConnection.Instance.IsConnected;
        }
    }

    public void ShowSavedGamesUI() {
        int maxNumberOfSavedGamesToShow = 5;
        GooglePlaySavedGamesManager.Instance.ShowSavedGamesUI("See My Saves", maxNumberOfSavedGamesToShow, true, true);
    }


    public void SaveData(string saveKey, string data) {
        Debug.Log("[CloudSaver] -> " + saveKey + " " + data);
        // Encoding.Default depends on the platform, so the bytes must be decoded with the same
        // encoding to get the string back.
        SaveData(saveKey, System.Text.Encoding.Default.GetBytes(data));
    }

    public void SaveData(string saveKey, int data) {
        Debug.Log("[CloudSaver] -> " + saveKey + " " + data);
        // BitConverter writes four bytes in the machine's byte order, and the reader must use that
        // same order.
        SaveData(saveKey, System.BitConverter.GetBytes(data));
    }

    public void SaveData(string saveKey, byte[] data) {
        if (!IsActive) {
            return;
        }

        SA_StatusBar.text = "New  Game Save Requested, Creating new save..";
        Debug.Log("New  Game Save Requested, Creating new save..");

        // The format gives month/day/year and an unpadded 24-hour hour, followed by minutes and
        // seconds.
        string description = "Modified data at: " + TimeManager.CurrentDateTime.ToString("MM/dd/yyyy H:mm:ss");

        // A 1x1 texture is passed as the cover image that CreateNewSnapshot asks for.
        Texture2D image = new Texture2D(1, 1);
        // The handler unsubscribes itself on the first save result. Each call adds one
        // subscription, and each result removes one.
        GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
        GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(saveKey, description, image, data, 0);
    }

    private void ActionGameSaveResult(GP_SpanshotLoadResult result) {
        GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;

        Debug.Log("[CloudServicesManager] -> ActionGameSaveResult: " + result.Message);
    }

    private void OnEnable() {
        // A load that finishes while the component is disabled reaches no handler, so its callback
        // stays in waitForLoad until ClearCallbacks runs.
        GooglePlaySavedGamesManager.ActionGameSaveLoaded += KeyLoaded;
    }

    private void OnDisable() {
        GooglePlaySavedGamesManager.ActionGameSaveLoaded -= KeyLoaded;
    }

    public void ClearCallbacks() {
        waitForLoad.Clear();
    }

    public void LoadData(string key, Action<GP_SpanshotLoadResult> callback) {
        Debug.Log("[CloudServicesManager] -> Loading Saved Games... " + key);

        waitForLoad[key] = callback;

        GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(key);
    }

    private void KeyLoaded(GP_SpanshotLoadResult result) {
        if (result.isSuccess) {
            // The title works as the lookup key because SaveData names each snapshot after its
            // save key.
            string key = result.Snapshot.meta.Title;

            Debug.Log("[CloudServicesManager] -> Loaded: " + key);

            if (waitForLoad.ContainsKey(key)) {
                // The callback runs before it is removed, so an exception thrown from it leaves
                // the entry in place.
                waitForLoad[key](result);
                waitForLoad.Remove(key);
            } else {
                Debug.LogError("[CloudServicesManager] -> Action Not Found: " + key);
            }
        } else {
            SA_StatusBar.text = "Games Save Failed";
        }
    }

    /// <summary>
    /// If no saves are listed yet, it starts a list load, passes the callback on, and returns true
    /// before the answer is known. Otherwise it returns whether a listed save has this title, and
    /// the callback is never run.
    /// </summary>
    public bool HasData( string saveKey, Action<GooglePlayResult> callback ) {
        if(GooglePlaySavedGamesManager.Instance.AvailableGameSaves.Count == 0) {
            LoadAvalibleData(callback);
        } else {
            return GooglePlaySavedGamesManager.Instance.AvailableGameSaves.FirstOrDefault( x => x.Title == saveKey ) != null;
        }

        return true;
    }

    public void LoadAvalibleData( Action<GooglePlayResult> callback ) {
        if (!IsActive) {
            return;
        }

        Debug.Log("LoadAvailableSavedGames... ");

        // The caller's callback runs once, on this list load.
        if( callback != null ) {
            // once is declared as null first so that the lambda can refer to itself when it
            // unsubscribes.
            Action<GooglePlayResult> once = null;
            once = res => {
                GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= once;
                callback(res);
            };
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += once;
        }

        // AvailableKeysLoaded also removes itself on the first result. It only logs each save's
        // metadata, or shows a failure message.
        GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += AvailableKeysLoaded;
        GooglePlaySavedGamesManager.Instance.LoadAvailableSavedGames();
    }

    private void AvailableKeysLoaded(GooglePlayResult res) {
        GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= AvailableKeysLoaded;

        if (res.IsSucceeded) {
            foreach (GP_SnapshotMeta meta in GooglePlaySavedGamesManager.Instance.AvailableGameSaves) {
                Debug.Log("Meta.Title: " + meta.Title);
                Debug.Log("Meta.Description: " + meta.Description);
                Debug.Log("Meta.CoverImageUrl: " + meta.CoverImageUrl);
                Debug.Log("Meta.LastModifiedTimestamp: " + meta.LastModifiedTimestamp);
            }
        } else {
            AndroidMessage.Create("Fail", "Available Game Saves Load failed");
        }
    }
}
