// Stand-in for UnityEngine.AssetBundle. Its bundle file is a small JSON text:
// {"name": "...", "assets": [...], "scenes": [...]}; a scene that lives only in a bundle can be
// loaded while that bundle is loaded.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> Loaded = new List<AssetBundle>();
        internal string[] _assets = new string[0];
        internal string[] _scenes = new string[0];
        internal static bool HasScene(string scene) => Loaded.Any(b => b && b._scenes.Contains(scene));
        public string[] GetAllScenePaths() => _scenes.ToArray();
        public string[] GetAllAssetNames() => _assets.ToArray();
        public bool isStreamedSceneAssetBundle => _scenes.Length > 0;
        public void Unload(bool unloadAllLoadedObjects)
        {
            Loaded.Remove(this);
            _destroyed = true;
        }
    }
}
