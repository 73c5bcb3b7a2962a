// Stand-in for UnityEngine.AssetBundle, AssetBundleRequest, AssetBundleManifest and Hash128. Its bundle
// file is a small JSON text: {"name": "...", "assets": [...], "scenes": [...]}; a manifest bundle adds
// "bundles": {"name": ["dependency", ...]} (and optionally "hashes": {"name": "hash"}) and holds the asset
// "assetbundlemanifest". Other assets are the objects the host registered (EngineHost.RegisterResource) under
// the asset path the bundle lists; a path it does not list gives null. A scene that lives only in a bundle
// can be loaded while that bundle is loaded.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> Loaded = new List<AssetBundle>();
        internal string[] _assets = new string[0];
        internal string[] _scenes = new string[0];
        AssetBundleManifest _manifest;
        internal static bool HasScene(string scene) => Loaded.Any(b => b && b._scenes.Contains(scene));
        public void Unload(bool unloadAllLoadedObjects)
        {
            Loaded.Remove(this);
            _destroyed = true;
        }

        class File { public string name; public string[] assets; public string[] scenes; public Dictionary<string, string[]> bundles; public Dictionary<string, string> hashes; }

        /// <summary>Reads a bundle file (WWW.assetBundle); null with an error when it is not one.</summary>
        internal static AssetBundle FromBytes(byte[] bytes)
        {
            File f = null;
            try { f = JsonConvert.DeserializeObject<File>(System.Text.Encoding.UTF8.GetString(bytes)); }
            catch (JsonException) { }
            if (f == null || string.IsNullOrEmpty(f.name))
            {
                Debug.LogError("Failed to decompress data for the AssetBundle: not a bundle file.");
                return null;
            }
            var bundle = new AssetBundle { name = f.name, _assets = f.assets ?? new string[0], _scenes = f.scenes ?? new string[0] };
            if (f.bundles != null)
                bundle._manifest = new AssetBundleManifest { name = "AssetBundleManifest", _bundles = f.bundles, _hashes = f.hashes ?? new Dictionary<string, string>() };
            Loaded.Add(bundle);
            return bundle;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (_manifest != null && string.Equals(name, "assetbundlemanifest", StringComparison.OrdinalIgnoreCase))
                return type.IsInstanceOfType(_manifest) ? _manifest : null;
            string path = _assets.FirstOrDefault(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase));
            return path == null ? null : Resources.Load(path, type);
        }

        /// <summary>Completes at the next frame.</summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest { asset = LoadAsset(name, type) };
            EngineHost.Operations.Add(request);
            return request;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        internal Dictionary<string, string[]> _bundles;
        internal Dictionary<string, string> _hashes;

        /// <summary>The dependencies of the bundle and theirs, each once.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            void Add(string bundle)
            {
                if (!_bundles.TryGetValue(bundle, out var deps)) return;
                foreach (var d in deps)
                    if (d != assetBundleName && !all.Contains(d)) { all.Add(d); Add(d); }
            }
            Add(assetBundleName);
            return all.ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName) =>
            Hash128.Parse(_hashes.TryGetValue(assetBundleName, out var h) ? h : "");
    }

    public struct Hash128
    {
        string _text;
        public static Hash128 Parse(string hashString) => new Hash128 { _text = hashString };
        public bool isValid => !string.IsNullOrEmpty(_text);
        public override string ToString() => isValid ? _text : "00000000000000000000000000000000";
    }
}
