/*
 * Copies local save files to and from cloud storage, keyed by save title. saveFiles maps each
 * cloud title to a local path and is rebuilt on enable and whenever the save id changes. Save
 * uploads each local file that exists. Load runs when the Google services connection succeeds: it
 * requests only the titles whose local file is missing and writes each returned snapshot to its
 * path, showing the loading UI meanwhile.
 */
using System.Collections.Generic;
using System.IO;
using GALMEZA.Portable.Singletons;
using UnityEngine;
using GALMEZA.Portable.UI;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Game.DataBase;

namespace GALMEZA.Services.Cloud
{
    public class CloudSavesLoader : AutoSingletonMonoBehaviour<CloudSavesLoader>
    {
        /// <summary>
        /// Keys are cloud titles and values are local file paths; WriteData relies on a snapshot's
        /// title matching a key here.
        /// </summary>
        public Dictionary<string, string> saveFiles;

        [SerializeField]
        private UIController uiController;

        /// <summary>
        /// The keys and the first two paths carry SaveController.GlobalSaveId, so each save slot
        /// has its own cloud entries. The third path has no id, so every slot maps to the same
        /// local database file.
        /// </summary>
        private void Initialize(int i = 0)
        {
            Debug.Log("[CloudSavesLoader] -> Initialize");
            saveFiles = new Dictionary<string, string>
            {
                {
                 SaveController.keysFileName + SaveController.GlobalSaveId,
                 SaveController.LoadPath + SaveController.keysFileName + SaveController.GlobalSaveId
                },
                {
                 SaveController.locationFileName + SaveController.GlobalSaveId,
                 SaveController.LoadPath + SaveController.locationFileName + SaveController.GlobalSaveId
                },
                {
                 "GameUltimate" + SaveController.GlobalSaveId,
                 $"{Application.persistentDataPath}/{DataBaseManager.gameDataBaseName}"
                }
            };
            
        }

        /// <summary>
        /// The loading UI starts hidden and is shown only when Load issues a fetch.
        /// </summary>
        public void Start()
        {
            if (uiController)
            {
                uiController.SetActive(false);
            }
        }

        public void OnEnable()
        {
            Initialize();
            GoogleServicesManager.OnConnectionSucseed += Load;
            SaveController.OnSaveIdChange += Initialize;
        }

        /// <summary>
        /// Undoes both subscriptions made in OnEnable, so a disabled loader keeps no handlers on
        /// the static events.
        /// </summary>
        public void OnDisable()
        {
            SaveController.OnSaveIdChange -= Initialize;
            GoogleServicesManager.OnConnectionSucseed -= Load;
        }

        public void Save(int id)
        {
            foreach (KeyValuePair<string, string> file in saveFiles)
            {
                if (File.Exists(file.Value))
                {
                    CloudServicesManager.Instance.SaveData(file.Key, File.ReadAllBytes(file.Value));
                }
            }
        }

        public void Load()
        {
            Debug.Log("[CloudSavesLoader] -> Load");
            foreach (KeyValuePair<string, string> file in saveFiles)
            {
                Debug.Log("[CloudSavesLoader] -> Exists" + file.Value + File.Exists(file.Value));
                if (!File.Exists(file.Value))
                {
                    if (uiController)
                    {
                        uiController.SetActive(true);
                    }
                    // Files already on disk are not overwritten from the cloud here; only missing
                    // ones are fetched, with WriteData as the callback.
                    CloudServicesManager.Instance.LoadData(file.Key, WriteData);
                }
            }
            Wallet.Load();
        }

        private void WriteData(GP_SpanshotLoadResult result)
        {
            // Written back to the local file that the snapshot's title stands for in saveFiles.
            File.WriteAllBytes(saveFiles[result.Snapshot.meta.Title], result.Snapshot.bytes);
            Debug.Log("[ServerSavesLoader] Fetching data complete.");
            if (uiController)
            {
                uiController.SetActive(false);
            }
        }

    }
}
