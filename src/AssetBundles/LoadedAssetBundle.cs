/*
 * Wraps a loaded AssetBundle with a reference count that starts at one; OnUnload unloads the
 * bundle while keeping already loaded assets, then raises the unload event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace AssetBundles{
    public class LoadedAssetBundle{
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle (AssetBundle assetBundle){
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
        }

        internal event System.Action unload;

        internal void OnUnload(){
            m_AssetBundle.Unload(false);
            if (unload != null)
                unload();
        }
    }
}
