using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Loads bundles from BaseDownloadingURL through the cache, each with the dependencies the manifest
    /// lists, keeps them with reference counts and runs the load operations each frame. The state is
    /// static; the component (created on first use, kept across scenes) only drives it.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        static AssetBundleManager _instance;
        static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
        static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
        static Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();
        static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();
        static bool m_DownloadFailed;

        public static string BaseDownloadingURL { get; set; }

        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        /// <summary>
        /// Raised when the last running download ends: true when none of those downloads failed.
        /// </summary>
        public static event Action<bool> OnDownloadsDone;

        /// <summary>
        /// Bundles are read from this address followed by the bundle name.
        /// </summary>
        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            BaseDownloadingURL = absolutePath;
        }

        static AssetBundleManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("AssetBundleManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<AssetBundleManager>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The bundle once it and all its dependencies are loaded; otherwise null, with the error of a
        /// failed download of it or of a dependency.
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
                return null;
            LoadedAssetBundle bundle;
            if (!m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
                return null;
            string[] dependencies;
            if (!m_Dependencies.TryGetValue(assetBundleName, out dependencies))
                return bundle;
            foreach (var dependency in dependencies)
            {
                if (m_DownloadingErrors.TryGetValue(dependency, out error))
                    return null;
                if (!m_LoadedAssetBundles.ContainsKey(dependency))
                    return null;
            }
            return bundle;
        }

        /// <summary>
        /// Starts loading the bundle and its dependencies; a loaded one gains a reference.
        /// </summary>
        public static void LoadAssetBundle(string assetBundleName)
        {
            if (!LoadAssetBundleInternal(assetBundleName))
                LoadDependencies(assetBundleName);
        }

        /// <summary>
        /// True when the bundle is already loaded or downloading.
        /// </summary>
        static bool LoadAssetBundleInternal(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                bundle.m_ReferencedCount++;
                return true;
            }
            if (m_DownloadingWWWs.ContainsKey(assetBundleName))
                return true;

            Hash128 hash = AssetBundleManifestObject != null ? AssetBundleManifestObject.GetAssetBundleHash(assetBundleName) : new Hash128();
            m_DownloadingErrors.Remove(assetBundleName);
            m_DownloadingWWWs.Add(assetBundleName, WWW.LoadFromCacheOrDownload(BaseDownloadingURL + assetBundleName, hash));
            _ = Instance;
            return false;
        }

        static void LoadDependencies(string assetBundleName)
        {
            if (AssetBundleManifestObject == null)
            {
                Debug.LogWarning("[AssetBundleManager] -> No manifest: " + assetBundleName + " loads without its dependencies.");
                return;
            }
            string[] dependencies = AssetBundleManifestObject.GetAllDependencies(assetBundleName);
            if (dependencies.Length == 0)
                return;
            m_Dependencies[assetBundleName] = dependencies;
            foreach (var dependency in dependencies)
                LoadAssetBundleInternal(dependency);
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            LoadAssetBundle(assetBundleName);
            var operation = new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);
            m_InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// onLoaded gets the asset, or null when it or its bundle could not be loaded.
        /// </summary>
        public static void LoadAssetAsync<T>(string assetBundleName, string assetName, Action<T> onLoaded) where T : UnityEngine.Object
        {
            LoadAssetBundle(assetBundleName);
            var operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, typeof(T));
            m_InProgressOperations.Add(operation);
            Instance.StartCoroutine(WaitForAsset(operation, onLoaded));
        }

        static IEnumerator WaitForAsset<T>(AssetBundleLoadAssetOperationFull operation, Action<T> onLoaded) where T : UnityEngine.Object
        {
            while (!operation.IsDone())
                yield return null;
            onLoaded(operation.GetAsset<T>());
        }

        void Update()
        {
            bool finished = false;
            foreach (var pair in m_DownloadingWWWs.ToList())
            {
                WWW download = pair.Value;
                if (!download.isDone)
                    continue;
                finished = true;
                m_DownloadingWWWs.Remove(pair.Key);
                AssetBundle bundle = string.IsNullOrEmpty(download.error) ? download.assetBundle : null;
                if (bundle == null)
                {
                    m_DownloadFailed = true;
                    m_DownloadingErrors[pair.Key] = "Failed downloading bundle " + pair.Key + " from " + download.url + ": " + (download.error ?? "not a bundle");
                    Debug.LogError("[AssetBundleManager] -> " + m_DownloadingErrors[pair.Key]);
                }
                else
                    m_LoadedAssetBundles[pair.Key] = new LoadedAssetBundle(bundle);
                download.Dispose();
            }

            if (finished && m_DownloadingWWWs.Count == 0)
            {
                bool success = !m_DownloadFailed;
                m_DownloadFailed = false;
                if (OnDownloadsDone != null)
                    OnDownloadsDone(success);
            }

            for (int i = 0; i < m_InProgressOperations.Count;)
            {
                if (!m_InProgressOperations[i].Update())
                    m_InProgressOperations.RemoveAt(i);
                else
                    i++;
            }
        }
    }
}
