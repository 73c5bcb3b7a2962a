// Stand-in for UnityEngine.SceneManagement: scenes are builders that the host registered with
// EngineHost.RegisterScene. LoadScene completes at the next frame; LoadSceneAsync returns an operation
// that completes over frames, or null (with an error) for a scene neither in the build nor in a
// loaded asset bundle. Single mode destroys the other scenes' objects except DontDestroyOnLoad ones.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; }
        internal Scene(string name) { this.name = name; }
        public bool isLoaded => name != null && SceneManager.Loaded.Contains(name);
    }

    public static class SceneManager
    {
        internal static readonly List<string> Loaded = new List<string>();
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>
        /// GetSceneByName here returns a Scene carrying any name given, loaded or not, whereas
        /// Unity searches only the loaded scenes and gives an invalid Scene when none matches.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene(name);

        class LoadOperation : AsyncOperation
        {
            internal string Scene; internal LoadSceneMode Mode; internal int Frames;
            internal override bool Tick()
            {
                Frames++;
                progress = Math.Min(0.9f, Frames * 0.3f);
                if (Frames < 3 || !allowSceneActivation) return false;
                Load(Scene, Mode);
                return true;
            }
        }

        internal static bool CanLoad(string name) =>
            name != null && EngineHost.Scenes.TryGetValue(name, out var s) && (s.inBuild || AssetBundle.HasScene(name));

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!CanLoad(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            EngineHost.Operations.Add(new LoadOperation { Scene = sceneName, Mode = mode, Frames = 2 });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!CanLoad(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new LoadOperation { Scene = sceneName, Mode = mode };
            EngineHost.Operations.Add(op);
            return op;
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in EngineHost.LiveObjects())
                    if (go._scene != EngineHost.DontDestroyScene && go.transform.parent == null) EngineHost.DestroyNow(go);
                foreach (var s in Loaded.ToList()) { Loaded.Remove(s); sceneUnloaded?.Invoke(new Scene(s)); }
            }
            string was = EngineHost.CurrentSceneName;
            EngineHost.CurrentSceneName = name;
            try { EngineHost.Build(EngineHost.Scenes[name].build); }
            finally { EngineHost.CurrentSceneName = was; }
            if (!Loaded.Contains(name)) Loaded.Add(name);
            sceneLoaded?.Invoke(new Scene(name), mode);
        }

        /// <summary>
        /// Unlike Unity, which unloads over later frames, this stub destroys the scene's root
        /// objects and raises sceneUnloaded at once, then returns an operation that is already
        /// complete.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!Loaded.Contains(sceneName)) return null;
            foreach (var go in EngineHost.LiveObjects())
                if (go._scene == sceneName && go.transform.parent == null) EngineHost.DestroyNow(go);
            Loaded.Remove(sceneName);
            sceneUnloaded?.Invoke(new Scene(sceneName));
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
