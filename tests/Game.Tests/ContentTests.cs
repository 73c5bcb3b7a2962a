using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundles;
using GALMEZA.Portable.Pool;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A file:// content server in a folder, laid out as the loaders' paths say.</summary>
    public static class ContentServer
    {
        /// <summary>Makes ServerManager.ActiveServer the folder. The bundle config (this version) lists the base
        /// bundle, which depends on bundle + "x" and holds the scene (if any); the balance config lists the files.
        /// Bundle names are unique per test: the bundle manager keeps its bundles for the whole process.</summary>
        public static string Write(string folder, int version, string bundle, string scene = null, params string[] balanceFiles)
        {
            // Set first: Dir strips this prefix from the loaders' URL constants, so those
            // constants must begin with it.
            ServerManager.ActiveServer = new Uri(folder).AbsoluteUri;
            string bundles = Dir(folder, BundlesLoader.FINAL_BUNDLES_PATH), balance = Dir(folder, BalanceLoader.FINAL_BALANCE_PATH);
            File.WriteAllText(bundles + "BundlesConfig.txt", JsonUtility.ToJson(new BundlesConfig
            {
                version = version, Size = "12.5", BaseBundles = new[] { bundle }, PossibleScenes = scene == null ? new Pair[0] : new[] { new Pair(scene, bundle) }
            }));
            // The platform manifest, named Android, maps the base bundle to its single dependency,
            // the bundle name plus "x".
            File.WriteAllText(bundles + "Android", $"{{\"name\": \"Android\", \"bundles\": {{\"{bundle}\": [\"{bundle}x\"]}}}}");
            File.WriteAllText(bundles + bundle, $"{{\"name\": \"{bundle}\", \"scenes\": [{(scene == null ? "" : "\"" + scene + "\"")}]}}");
            File.WriteAllText(bundles + bundle + "x", $"{{\"name\": \"{bundle}x\"}}");
            File.WriteAllText(balance + "BalanceConfig.txt", JsonUtility.ToJson(new BalanceConfig { version = version, BalanceFiles = balanceFiles }));
            // Only the file-name part is used, so a listed "../outside.db" is served as outside.db
            // inside the balance folder, and the loader alone decides whether to refuse the listed
            // name.
            foreach (var file in balanceFiles) File.WriteAllText(balance + Path.GetFileName(file), "data of " + file);
            return bundles;
        }

        static string Dir(string folder, string url)
        {
            string path = folder + url.Substring(ServerManager.ActiveServer.Length);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public class ContentTests : GameTest
    {
        readonly string _server;
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a bundle name of its own.
        /// </summary>
        readonly string _bundle = "b" + Guid.NewGuid().ToString("N");
        readonly List<bool> _downloads = new List<bool>();
        readonly List<string> _log = new List<string>();

        public ContentTests()
        {
            // The server folder sits next to DataPath and is deleted in Dispose.
            _server = DataPath + "-server";
            AssetBundleManager.OnDownloadsDone += _downloads.Add;
            Application.logMessageReceived += OnLog;
        }

        void OnLog(string text, string stack, LogType type) => _log.Add(text);

        public override void Dispose()
        {
            AssetBundleManager.OnDownloadsDone -= _downloads.Add;
            Application.logMessageReceived -= OnLog;
            base.Dispose();
            if (Directory.Exists(_server)) Directory.Delete(_server, true);
        }

        static (BundlesLoader, UpdateDataUIController) StartContent()
        {
            UpdateDataUIController panel = null;
            BundlesLoader loader = null;
            EngineHost.Build(() => loader = Jobs.BuildLoader<BundlesLoader>(panel = Jobs.BuildUpdatePanel()));
            bool initialized = false;
            Action<bool> onInitialized = _ => initialized = true;
            // Subscribed before CallInitialize so an event raised during the call is not missed,
            // and removed afterwards because the event is static.
            BundlesLoader.OnBundleLoaderInitialized += onInitialized;
            loader.CallInitialize();
            // Pump returns whether the condition came true, so a loader that never initializes
            // fails the test here.
            Assert.True(Jobs.Pump(() => initialized));
            BundlesLoader.OnBundleLoaderInitialized -= onInitialized;
            return (loader, panel);
        }

        [Fact]
        public void ContentDownloadsTheBaseBundlesOnceAndStoresTheVersion()
        {
            ContentServer.Write(_server, 5, _bundle);
            var (loader, panel) = StartContent();
            Assert.True(Jobs.Pump(() => _downloads.Count > 0));

            // One download pass, reported as a success. The cached version, the base bundle and
            // its dependency, the panel's size text built from Size "12.5" and the saved config
            // file all reflect version 5.
            Assert.Equal(new[] { true }, _downloads);
            Assert.Equal(5, loader.CachedVersion);
            Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle(_bundle, out _));
            Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle(_bundle + "x", out _));
            Assert.Equal("12.5 MB", Jobs.PanelText(panel, "_size"));
            Assert.Contains("\"version\":5", File.ReadAllText(Path.Combine(DataPath, "BundlesConfig.txt")));

            UnityEngine.Object.DestroyImmediate(loader.gameObject);
            // A second start against the same server with version 5 cached: no update is required
            // and no second OnDownloadsDone arrives.
            var (second, _) = StartContent();
            // The condition is never true, so this only runs frames for 0.2 seconds, long enough
            // for a second download to start if one were triggered.
            Jobs.Pump(() => false, seconds: 0.2f);
            Assert.False(second.IsUpdateRequared);
            Assert.Single(_downloads);
        }

        [Fact]
        public void DamagedConfigFallsBackToTheSavedOne()
        {
            string bundles = ContentServer.Write(_server, 5, _bundle);
            // A saved version 4 config in DataPath and an unreadable one on the server: the loader
            // must keep version 4 and log the damage.
            File.WriteAllText(Path.Combine(DataPath, "BundlesConfig.txt"), JsonUtility.ToJson(new BundlesConfig { version = 4, BaseBundles = new string[0] }));
            File.WriteAllText(bundles + "BundlesConfig.txt", "not json");

            var (loader, _) = StartContent();

            Assert.Equal(4, loader.BundlesConfigVersion);
            Assert.Contains(_log, l => l.StartsWith("[BundlesLoader] -> Data damaged!"));
        }

        [Fact]
        public void FailedBundleDownloadLeavesTheCachedVersion()
        {
            string bundles = ContentServer.Write(_server, 5, _bundle);
            // Removing the dependency file makes the download fail, and the version 4 planted in
            // PlayerPrefs must stay instead of becoming 5.
            File.Delete(bundles + _bundle + "x");
            PlayerPrefs.SetInt(BundlesLoader.DOWNLOADED_CONFIG_VERSION_KEY, 4);

            var (loader, _) = StartContent();
            Assert.True(Jobs.Pump(() => _downloads.Count > 0));

            Assert.Equal(new[] { false }, _downloads);
            Assert.Equal(4, loader.CachedVersion);
        }

        [Fact]
        public void LoginUsesTheServerConfig()
        {
            ContentServer.Write(_server, 5, _bundle);
            UpdateDataUIController panel = null;
            LoginManager manager = null;
            EngineHost.Build(() => manager = Jobs.BuildLoader<LoginManager>(panel = Jobs.BuildUpdatePanel()));
            bool? initialized = null;
            // A nullable flag, so the pump can tell "not fired yet" (null) from a reported false.
            Action<bool> onInitialized = c => initialized = c;
            LoginManager.OnLoginManagerInitialized += onInitialized;
            manager.CallInitialize();
            Jobs.Pump(() => initialized != null);
            LoginManager.OnLoginManagerInitialized -= onInitialized;

            Assert.True(initialized);
            Assert.Equal(5, manager.BundlesConfigVersion);
            Assert.Equal("12.5 MB", Jobs.PanelText(panel, "_size"));
            Assert.True(File.Exists(Path.Combine(DataPath, "BundlesConfig.txt")));
        }

        /// <summary>
        /// Returns the value OnBalanceLoaded reported, or null if it never fired while Pump ran;
        /// the panel comes back through the out parameter.
        /// </summary>
        bool? LoadBalance(out UpdateDataUIController panel)
        {
            UpdateDataUIController built = null;
            BalanceLoader loader = null;
            EngineHost.Build(() => loader = Jobs.BuildLoader<BalanceLoader>(built = Jobs.BuildUpdatePanel()));
            bool? loaded = null;
            Action<bool> onLoaded = ok => loaded = ok;
            BalanceLoader.OnBalanceLoaded += onLoaded;
            loader.CallInitialize();
            Jobs.Pump(() => loaded != null);
            BalanceLoader.OnBalanceLoaded -= onLoaded;
            panel = built;
            return loaded;
        }

        [Fact]
        public void BalanceSavesTheListedFilesAndTheVersion()
        {
            ContentServer.Write(_server, 3, _bundle, null, "BalanceUltimate.db");

            Assert.True(LoadBalance(out var panel));

            Assert.Equal("data of BalanceUltimate.db", File.ReadAllText(Path.Combine(DataPath, "BalanceUltimate.db")));
            Assert.Equal(3, PlayerPrefs.GetInt(BalanceLoader.DOWNLOADED_CONFIG_VERSION_KEY));
            // The update panel is hidden once balance loading has finished.
            Assert.False(panel.gameObject.activeSelf);
        }

        [Fact]
        public void AFailedBalanceFileKeepsTheOldVersionSoTheNextStartDownloadsAgain()
        {
            ContentServer.Write(_server, 3, _bundle, null, "a.db", "b.db");
            // The same URL-to-folder mapping as ContentServer.Dir, pointing at b.db in the served
            // balance folder.
            string missing = _server + BalanceLoader.FINAL_BALANCE_PATH.Substring(ServerManager.ActiveServer.Length) + "b.db";
            File.Move(missing, missing + ".away");

            // With one file missing, loading still reports true, but the version stays 0, so the
            // next start fetches everything again.
            Assert.True(LoadBalance(out _));
            Assert.Equal(0, PlayerPrefs.GetInt(BalanceLoader.DOWNLOADED_CONFIG_VERSION_KEY));

            File.Move(missing + ".away", missing);
            Assert.True(LoadBalance(out _));
            Assert.True(File.Exists(Path.Combine(DataPath, "b.db")));
            Assert.Equal(3, PlayerPrefs.GetInt(BalanceLoader.DOWNLOADED_CONFIG_VERSION_KEY));
        }

        [Fact]
        public void BalanceSkipsAFileNameOutsideTheDataFolder()
        {
            // The loader must refuse the name that leaves the data folder and log it, yet still
            // save ok.db and report success.
            ContentServer.Write(_server, 3, _bundle, null, "../outside.db", "ok.db");

            Assert.True(LoadBalance(out _));

            Assert.False(File.Exists(Path.Combine(DataPath, "..", "outside.db")));
            Assert.True(File.Exists(Path.Combine(DataPath, "ok.db")));
            Assert.Contains("[BalanceLoader] -> Invalid balance file name: ../outside.db", _log);
        }

        [Fact]
        public void PoolReusesDespawnedInstancesAndSpawnsFromABundle()
        {
            var crate = Jobs.BuildPoolAssets();
            var pool = SmartPool.Instance;
            var first = pool.Spawn(crate);
            pool.Despawn(first);
            // A despawned instance is handed back by the next Spawn of the same prefab.
            Assert.Same(first, pool.Spawn(crate));

            var barrel = pool.Spawn("Props/Barrel");
            // With a one-second delay, the barrel is still active after 0.5 s and inactive after
            // 1.1 s.
            pool.Despawn(barrel, 1f);
            EngineHost.Run(0.5f);
            Assert.True(barrel.activeSelf);
            EngineHost.Run(0.6f);
            Assert.False(barrel.activeSelf);

            var shelf = new GameObject("Shelf").transform;
            var onShelf = pool.Spawn(crate, shelf, Vector3.one);
            var listed = pool.Spawn(crate);
            // The Transform overload deactivates only instances under that parent; the list
            // overload deactivates exactly the listed objects.
            pool.DespawnAll(shelf);
            Assert.False(onShelf.activeSelf);
            Assert.True(listed.activeSelf);
            pool.DespawnAll(new List<GameObject> { listed });
            Assert.False(listed.activeSelf);

            GameObject rock = null;
            // SpawnAsync delivers the object through the callback after some frames; its name
            // drops the ".prefab" suffix, and the pool counts it as spawned.
            pool.SpawnAsync("Props/Rock.prefab", go => rock = go);
            Assert.True(Jobs.Pump(() => rock != null));
            Assert.Equal("Rock", rock.name);
            Assert.True(pool.IsSpawned(rock));

            // Spawning at a position without a rotation gives the identity rotation.
            Assert.Equal(Quaternion.identity, pool.Spawn(crate, Vector3.one).transform.rotation);
        }
    }
}
