/*
 * Coordinates saving and loading for one slot at a time. Each slot has two files under
 * Application.persistentDataPath: "SaveSlot" plus the slot number holds loose key-value pairs
 * through SavedKeys, and "Location" plus the number holds placed objects through locationKeys;
 * setting GlobalSaveId points both at the new slot and raises OnSaveIdChange. When the player
 * starts, a coroutine saves every SAVE_RATE seconds and, for a game that is not new, LoadAll
 * raises OnLoad and respawns stored objects. SaveAll writes objects, lets OnSave listeners write
 * keys, then closes the database connection around the cloud upload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GALMEZA.Portable.Pool;
using GALMEZA.Portable.Singletons;
using GALMEZA.Reusable;
using GALMEZA.Services.Cloud;
using GALMEZA.Game.Person;
using UnityEngine;
using Object = UnityEngine.Object;
using GALMEZA.Game.Build;
using GALMEZA.Game.DataBase;

namespace GALMEZA.Game.SaveLoadModule
{
    public class SaveController : SingletonMonoBehaviour<SaveController>
    {
        public const string keysFileName = "SaveSlot";

        public const string resoursesPath = "BuildPrimitives/";

        public const string locationFileName = "Location";
        /// <summary>
        /// 99 is the slot used until a slot is chosen. Static initializers run in textual order,
        /// so this one comes before locationKeys, which reads it.
        /// </summary>
        static int _globalSaveId = 99;

        /// <summary>
        /// Built at type load for the default slot and replaced by the GlobalSaveId setter whenever
        /// the slot changes.
        /// </summary>
        public static BinSaveToFile locationKeys = new BinSaveToFile(LoadPath + locationFileName + GlobalSaveId);

        public const float SAVE_RATE = 90;

        public const string BACKUP_POSTFIX = "_Backup";

        /// <summary>
        /// When true, SaveLocation despawns every registered object after recording it.
        /// </summary>
        public bool isDestroyOnSave = true;

        /// <summary>
        /// Registry of placed objects keyed by their saved handler id; SaveLocation reads it and
        /// LoadLocation clears it.
        /// </summary>
        public Dictionary<int, GameObject> objects = new Dictionary<int, GameObject>();

        public string[] tirs = new string[] { "Cane", "Wooden", "Stone" };

        public static event Action<int> OnSave = delegate { };
        public static event Action<int> OnLoad = delegate { };
        public static event Action<int> OnSaveIdChange = delegate { };

        [SerializeField]
        public bool IsSessionSaved;

        public static string LoadPath
        {
            get { return Application.persistentDataPath + "/"; }
        }

        public static string GetPath()
        {
            return LoadPath;
        }

        void OnEnable()
        {
            PlayerStats.OnPlayerStart += OnPlayerStart;
        }

        void OnDisable()
        {
            PlayerStats.OnPlayerStart -= OnPlayerStart;
        }

        void OnApplicationPause(bool state)
        {
            // Saves on going to the background, where the system may kill the app, only after at
            // least one timed save has run.
            if (state)
                if (IsSessionSaved)
                    SaveAll(GlobalSaveId);
        }

        void OnPlayerStart()
        {
            StartCoroutine(SaveEnumerator(SAVE_RATE));
            if (!GlobalGameManager.IsNewGame)
            {
                LoadAll();
            }
        }

        /// <summary>
        /// The first yield waits one frame before the timer starts. The loop never ends by itself,
        /// so saving repeats every waitTime seconds while the coroutine runs, and IsSessionSaved
        /// becomes true after the first save.
        /// </summary>
        IEnumerator SaveEnumerator(float waitTime)
        {
            yield return null;
            do
            {
                yield return new WaitForSeconds(waitTime);
                SaveAll(GlobalSaveId);
                IsSessionSaved = true;
            }
            while (true);
        }

        /// <summary>
        /// Keeps each GameObject under a single id: an earlier entry for the same object is removed
        /// first, and the loop breaks at once because a Dictionary cannot change while it is
        /// enumerated. Dictionary.Add still throws if instanceId is held by a different object.
        /// </summary>
        public void AddObject(GameObject go, int instanceId)
        {
            foreach (var pair in objects)
                if (pair.Value == go)
                {
                    objects.Remove(pair.Key);
                    break;
                }

            objects.Add(instanceId, go);
        }

        public bool HasObject(GameObject go)
        {
            return objects.ContainsValue(go);
        }

        public void LoadAll()
        {
            OnLoad(GlobalSaveId);
            LoadLocation();
        }

        public static event Action levelLoaded;

        /// <summary>
        /// Objects are written first, then OnSave listeners store their keys; the database
        /// connection is closed before CloudSavesLoader.Save and reopened after it.
        /// </summary>
        public void SaveAll(int saveID)
        {
            SaveLocation(saveID);
            OnSave(saveID);

            DataBaseManager.GameDataBase.CloseConnection();

            CloudSavesLoader.Instance.Save(saveID);

            DataBaseManager.GameDataBase.CreateConnection(null);
        }

        /// <summary>
        /// Only non-null, active objects are recorded, named by the text before the first '(', so
        /// "Wall(Clone)" is stored as "Wall". The file written is the one locationKeys points at,
        /// the GlobalSaveId slot; saveID only appears in the log.
        /// </summary>
        public void SaveLocation(int saveID)
        {
            Hashtable _locationKeys = new Hashtable();

            foreach (var instancePair in objects)
            {
                if (instancePair.Value != null && instancePair.Value.gameObject.activeSelf)
                {
                    _locationKeys.Add(instancePair.Key,
                                      new SerialObject(instancePair.Value.gameObject, instancePair.Value.name.Split('(')[0]));
                }
            }

            if (isDestroyOnSave)
                foreach (var item in objects)
                {
                    AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(item.Value.gameObject);
                }

            // With nothing recorded, the existing file is left as it was rather than overwritten
            // with an empty table.
            if (_locationKeys.Count > 0)
                locationKeys.WriteAll(_locationKeys);

            Debug.Log(_locationKeys.Count + "[SaveController] ->SaveLocation Path : " + LoadPath + locationFileName + saveID);
        }

        /// <summary>
        /// Spawns each stored object from resoursesPath plus the database resources path for its
        /// name, restores position, rotation and name, and hands it to BuildObject.Place with the
        /// saved key as its HandlerId. locationKeys.Load opens with FileMode.Open, so the file has
        /// to exist.
        /// </summary>
        public void LoadLocation()
        {
            objects.Clear();

            Hashtable _locationKeys = locationKeys.Load() as Hashtable;
            if (_locationKeys == null)
            {
                Debug.LogError("[SaveController] -> Existing hash not found;");
                return;
            }
            foreach (object key in _locationKeys.Keys)
            {
                SerialObject obj = (SerialObject)_locationKeys[key];

                GameObject go = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(resoursesPath + DataBaseManager.GetResourcesPath(obj.ObjectName));
                go.transform.position = obj.Position;
                go.transform.rotation = obj.Rotation;
                go.name = obj.ObjectName;

                BuildObject buildObject = go.GetComponent<BuildObject>();
                // A spawned object without BuildObject is skipped; later entries are still loaded.
                if (buildObject == null)
                    continue;
                InstanceSave buildObjectInstance = buildObject.InstanceSave;
                if (buildObjectInstance != null)
                {
                    buildObjectInstance.HandlerId = (int)key;
                }

                buildObject.Place(buildObjectInstance, true);
            }
        }

        #region PrefsKeys

        /// <summary>
        /// Created lazily for the current slot; the GlobalSaveId setter replaces it through the
        /// private setter.
        /// </summary>
        public static BinSaveToFile SavedKeys
        {
            get
            {
                if (_savedKeys == null)
                {
                    _savedKeys = new BinSaveToFile(LoadPath + keysFileName + GlobalSaveId);
                }
                return _savedKeys;
            }
            private set { _savedKeys = value; }
        }

        static BinSaveToFile _savedKeys;

        /// <summary>
        /// No WriteKey overload uses saveID to pick the file: pairs go into SavedKeys, which
        /// targets GlobalSaveId, and the whole table is rewritten after each call.
        /// </summary>
        public static void WriteKey<T>(Dictionary<string, T> dictionary, int saveID)
        {
            foreach (var pair in dictionary)
                SavedKeys.SetKey(pair.Key, pair.Value);

            SavedKeys.WriteAll();
        }

        public static void WriteKey(Dictionary<string, float> allKeysToWrite, int saveID)
        {
            foreach (var obj in allKeysToWrite)
            {
                SavedKeys.SetKey(obj.Key, obj.Value);
            }
            SavedKeys.WriteAll();
        }

        public static void WriteKey<T>(string key, T value, int saveID)
        {
            SavedKeys.SetKey(key, value);
            SavedKeys.WriteAll();
        }

        /// <summary>
        /// Stored values pass through Convert.ChangeType, so an int saved earlier can be read as
        /// float; a missing key returns default(T), such as null for string or 0 for int.
        /// </summary>
        public static T GetKey<T>(string key, int saveID) where T : IComparable, IConvertible
        {
            object obj = SavedKeys.GetKey(key);
            if (obj != null)
                return (T)Convert.ChangeType(obj, typeof(T));
            return default(T);
        }

        /// <summary>
        /// Removes the key only in memory; the file changes on the next WriteKey.
        /// </summary>
        public static void DeleteKey(string key, int saveID)
        {
            SavedKeys.DeleteKey(key);
        }

        public static bool HasKey(string key, int saveID)
        {
            return SavedKeys.HasKey(key);
        }

        #endregion

        /// <summary>
        /// Only the key file is deleted; records already cached in SavedKeys stay in memory.
        /// </summary>
        public void DeleteAllKeys(int saveID)
        {
            BinSaveToFile.DeleteFile(LoadPath + keysFileName + saveID);
        }

        #region SaveLoad

        /// <summary>
        /// Checks slots 0 to 3 by their key file alone; the default slot 99 lies outside this
        /// range.
        /// </summary>
        public static bool IsAnySaveExist()
        {
            bool result = false;
            for (int i = 0; i < 4; i++)
            {
                result |= IsSaveExist(i);
            }
            return result;
        }

        public static bool IsSaveExist(int slotID)
        {
            return File.Exists(GetPath() + keysFileName + slotID);
        }

        #endregion
        /// <summary>
        /// Setting the slot rebuilds both file wrappers, so cached records of the previous slot are
        /// dropped without being written.
        /// </summary>
        public static int GlobalSaveId
        {
            get { return _globalSaveId; }
            set
            {
                _globalSaveId = value;
                SavedKeys = new BinSaveToFile(LoadPath + keysFileName + GlobalSaveId);
                locationKeys = new BinSaveToFile(LoadPath + locationFileName + GlobalSaveId);
                OnSaveIdChange(value);
            }
        }

        public static void DeleteSave()
        {
            for (int i = 0; i < 4; i++)
            {
                DeleteSave(i);
            }
        }

        /// <summary>
        /// Both files go only when the key file exists; File.Delete does not throw for a missing
        /// location file.
        /// </summary>
        public static void DeleteSave(int slotID)
        {
            if (IsSaveExist(slotID))
            {
                File.Delete(GetPath() + keysFileName + slotID);
                File.Delete(GetPath() + locationFileName + slotID);
            }
        }
    }

    [Serializable]
    public class SerialArray
    {
        public SerialObject[] SerialObjects;

        public SerialArray(SerialObject[] objects)
        {
            SerialObjects = objects;
        }
    }

    /// <summary>
    /// Snapshot of a placed object: prefab name, optional extra text, position and rotation. The
    /// nested wrappers hold plain floats, keeping every field within the types SaveTypesBinder
    /// accepts.
    /// </summary>
    [Serializable]
    public class SerialObject
    {
        [SerializeField]
        private string _path;
        [SerializeField]
        private string extendedInfo;

        [Serializable]
        public class SerialVector
        {
            [SerializeField]
            private float X, Y, Z;

            public SerialVector(Vector3 pos)
            {
                X = pos.x;
                Y = pos.y;
                Z = pos.z;
            }

            public Vector3 GetPosition()
            {
                return new Vector3(X, Y, Z);
            }
        }

        [Serializable]
        public class SerialColor
        {
            [SerializeField]
            private readonly float R, G, B, A;

            public SerialColor(Color color)
            {
                R = color.r;
                G = color.g;
                B = color.b;
                A = color.a;
            }

            public Color GetColor()
            {
                return new Color(R, G, B, A);
            }
        }

        [Serializable]
        public class SerialQuaternion
        {
            [SerializeField]
            private float W, X, Y, Z;

            public SerialQuaternion(Quaternion qua)
            {
                W = qua.w;
                X = qua.x;
                Y = qua.y;
                Z = qua.z;
            }

            /// <summary>
            /// Fields are stored W first, but Quaternion's constructor takes x, y, z, w, hence the
            /// reorder.
            /// </summary>
            public Quaternion GetRotation()
            {
                return new Quaternion(X, Y, Z, W);
            }
        }

        [SerializeField]
        private SerialVector position;

        [SerializeField]
        private SerialQuaternion rotation;

        public string objectType;

        public SerialObject(GameObject obj, string prefabName, string extendedString = null)
        {
            extendedInfo = extendedString;
            position = new SerialVector(obj.transform.position);
            rotation = new SerialQuaternion(obj.transform.rotation);
            _path = prefabName;
        }

        public string getExtendedInfo()
        {
            return extendedInfo;
        }

        public string ObjectName
        {
            get { return _path; }
        }

        public Vector3 Position
        {
            get { return position.GetPosition(); }
        }

        public Quaternion Rotation
        {
            get { return rotation.GetRotation(); }
        }
    }
}
