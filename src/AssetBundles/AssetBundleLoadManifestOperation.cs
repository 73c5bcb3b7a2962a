/*
 * Polls a full asset load and, once its request has finished, stores the loaded
 * AssetBundleManifest in AssetBundleManager; Update returns true while loading continues and false
 * once done.
 */
using UnityEngine;

namespace AssetBundles{

    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull{
        public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type) : base(bundleName, assetName, type){ }
        public override bool Update (){
            base.Update();
            if (m_Request != null && m_Request.isDone){
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            }
            else
                return true;
        }
    }
}
