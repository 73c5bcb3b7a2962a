/*
 * Checks the scene loader. It covers the Loading coroutine showing its panel and progress, base
 * scenes pulling in their dependency scenes, and the portable window loading its own scene. It
 * also covers duplicate requests, hiding the panel once the queue empties, and falling back to an
 * asset bundle for a scene not in the build. Bundle tests write a content server folder next to
 * the data path, and Dispose removes it.
 */
using System;
using System.IO;
using AssetBundles;
using GALMEZA.Reusable.SceneLoader;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// An empty MonoBehaviour that only hosts the Loading coroutine, because StartCoroutine needs a
    /// component.
    /// </summary>
    public class Runner : MonoBehaviour { }

    public class ScenesTests : GameTest
    {
        readonly string _server;

        public ScenesTests()
        {
            _server = DataPath + "-server";
            Jobs.RegisterGameScenes();
        }

        public override void Dispose()
        {
            base.Dispose();
            // The server folder is removed recursively so its written content does not carry into
            // later tests.
            if (Directory.Exists(_server)) Directory.Delete(_server, true);
        }

        static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;
        /// <summary>
        /// Panel is a private field of SceneLoader, read by reflection.
        /// </summary>
        static GameObject Panel(SceneLoader loader) => (GameObject)EngineHost.GetField(loader, "Panel");

        static SceneLoader Loader()
        {
            // Waits for the SceneLoader singleton to exist and fails if it has not appeared within
            // the limit of 10.
            Assert.True(EngineHost.RunUntil(() => SceneLoader.Instance != null, 10));
            return SceneLoader.Instance;
        }

        /// <summary>BundlesLoader on a server whose config maps the scene to the bundle; its version is the cached one,
        /// so no base bundle is downloaded up front.</summary>
        void StartContent(string scene, string bundle)
        {
            ContentServer.Write(_server, 1, bundle, scene);
            PlayerPrefs.SetInt(BundlesLoader.DOWNLOADED_CONFIG_VERSION_KEY, 1);
            BundlesLoader loader = null;
            EngineHost.Build(() => loader = Jobs.BuildLoader<BundlesLoader>(Jobs.BuildUpdatePanel()));
            loader.CallInitialize();
        }

        [Fact]
        public void LoadingShowsThePanelMovesTheProgressAndRunsOnFinish()
        {
            bool finished = false, shown = false;
            float progress = 0;
            new GameObject("Runner").AddComponent<Runner>().StartCoroutine(SceneLoader.Loading("MenuScene", () => finished = true));
            // Panel visibility and progress are sampled on each step and the maximum is kept,
            // since the panel may already be hidden by the time finished is true.
            Assert.True(EngineHost.RunUntil(() =>
            {
                var loader = UnityEngine.Object.FindObjectOfType<SceneLoader>();
                shown |= loader && Panel(loader).activeSelf;
                progress = Math.Max(progress, loader ? loader.loadingProgress.value : 0);
                return finished;
            }, 30));
            Assert.True(Loaded("MenuScene"));
            Assert.True(shown);
            Assert.True(progress > 0);
        }

        [Fact]
        public void BaseScenesLoadTheirDependencies()
        {
            StartContent("GameScene", "b" + Guid.NewGuid().ToString("N"));
            var loader = Loader();
            loader.LoadSceneAsync("MenuScene");
            // MenuScene brings in Weather and GlobalMap but not UseManager. GameScene, which
            // StartContent maps to the bundle, adds UseManager.
            Assert.True(EngineHost.RunUntil(() => Loaded("Weather") && Loaded("GlobalMap"), 30));
            Assert.False(Loaded("UseManager"));

            loader.LoadSceneAsync("GameScene");
            Assert.True(Jobs.Pump(() => Loaded("UseManager")));
            Assert.True(Loaded("GameScene"));
        }

        [Fact]
        public void PortableLoadsItsSceneAndAnswersWithItsObject()
        {
            // No instance exists before the engine runs. It appears in the PortableWindow scene
            // once that scene loads.
            Assert.Null(Jobs.PortableWindow.Instance);
            Assert.True(EngineHost.RunUntil(() => Jobs.PortableWindow.HasInstance, 10));
            Assert.Equal("PortableWindow", Jobs.PortableWindow.Instance.gameObject.scene.name);
        }

        [Fact]
        public void QueuedSceneIsNotQueuedTwice()
        {
            var loader = Loader();
            loader.LoadSceneAsync("GlobalMap");
            loader.LoadSceneAsync("GlobalMap");
            // A second request for a scene that is already queued still leaves a single entry.
            Assert.Single(loader._scenesToLoad);
        }

        [Fact]
        public void PanelHidesWhenTheQueueEmpties()
        {
            var loader = Loader();
            loader.LoadSceneAsync("UseManager");
            Assert.True(Panel(loader).activeSelf);
            Assert.True(EngineHost.RunUntil(() => Loaded("UseManager"), 30));
            // One more step after the scene loads is needed before the panel is hidden.
            EngineHost.Step();
            Assert.False(Panel(loader).activeSelf);
        }

        [Fact]
        public void SceneMissingFromTheBuildFallsBackToItsBundle()
        {
            // Fresh names keep the scene and the bundle from matching anything left by other
            // tests.
            string scene = "Bundled" + Guid.NewGuid().ToString("N"), bundle = "b" + Guid.NewGuid().ToString("N");
            EngineHost.RegisterScene(scene, () => new GameObject(scene), inBuild: false);
            StartContent(scene, bundle);
            Loader().LoadSceneAsync(scene);
            Assert.True(Jobs.Pump(() => Loaded(scene)));
            Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle(bundle, out _));
        }
    }
}
