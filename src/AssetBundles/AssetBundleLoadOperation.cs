using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    /// <summary>
    /// An operation that AssetBundleManager updates each frame until Update returns false.
    /// </summary>
    public abstract class AssetBundleLoadOperation
    {
        /// <summary>Returns true while more Update calls are needed.</summary>
        public abstract bool Update();
        public abstract bool IsDone();
    }

    /// <summary>
    /// Loads an asset from a bundle once the bundle and its dependencies are loaded.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected string m_DownloadingError;
        protected Type m_Type;
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public T GetAsset<T>() where T : UnityEngine.Object
        {
            return m_Request != null && m_Request.isDone ? m_Request.asset as T : null;
        }

        public override bool Update()
        {
            if (m_Request != null)
                return false;

            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle == null)
                return m_DownloadingError == null;
            m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
            return false;
        }

        /// <summary>Done when the asset is loaded or the bundle (or a dependency) failed to download.</summary>
        public override bool IsDone()
        {
            if (m_Request == null && m_DownloadingError != null)
                return true;
            return m_Request != null && m_Request.isDone;
        }
    }

    /// <summary>
    /// Loads a scene that lives in a bundle once the bundle and its dependencies are loaded.
    /// </summary>
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        protected string m_AssetBundleName;
        protected string m_LevelName;
        protected bool m_IsAdditive;
        protected string m_DownloadingError;
        protected AsyncOperation m_Request;

        public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive)
        {
            m_AssetBundleName = assetbundleName;
            m_LevelName = levelName;
            m_IsAdditive = isAdditive;
        }

        public override bool Update()
        {
            if (m_Request != null)
                return false;

            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle == null)
                return m_DownloadingError == null;
            m_Request = SceneManager.LoadSceneAsync(m_LevelName, m_IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            if (m_Request == null)
                m_DownloadingError = "Scene " + m_LevelName + " is not in bundle " + m_AssetBundleName;
            return false;
        }

        public override bool IsDone()
        {
            if (m_Request == null && m_DownloadingError != null)
                return true;
            return m_Request != null && m_Request.isDone;
        }
    }
}
