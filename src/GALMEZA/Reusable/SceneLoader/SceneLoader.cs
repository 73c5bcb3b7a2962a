/*
 * Queues additive scene loads, shows a loading panel while the queue has entries and drives a
 * progress slider. LoadSceneAsync adds a scene once and starts the LoadLevel coroutine if none is
 * running. LoadLevel starts each entry with SceneManager.LoadSceneAsync, or with BundlesLoader
 * when that gives no operation, and removes finished entries every frame. ListenLoadScenes also
 * removes entries whenever Unity reports a scene loaded, and that is how bundle-loaded entries
 * leave the queue. The static Instance loads the scene named by Name additively to get the loader,
 * so callers must handle null until that scene has loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Portable.Singletons;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GALMEZA.Reusable.SceneLoader
{
    public class SceneLoader : MonoBehaviour
    {
        /// <summary>
        /// Runs on every sceneLoaded until the loader scene arrives. It then unsubscribes itself
        /// and caches the SceneLoader found there. Clearing isLoading lets a later Instance call
        /// load the scene again if that object is gone.
        /// </summary>
        static UnityAction<Scene, LoadSceneMode> _sceneLoaded                = (sc, mode) => {
                                                                                   if (sc.name ==
                                                                                       Name )
                                                                                   {
                                                                                       SceneManager.sceneLoaded -= _sceneLoaded;
                                                                                       _instance = FindObjectOfType<SceneLoader>();
                                                                                       Debug.LogWarning("[SceneLoader] Instance Loading Scene Finished!");
                                                                                       isLoading = false;
                                                                                   }
                                                                               };
        /// <summary>
        /// True from the request for the loader scene until it arrives, so repeated Instance calls
        /// in that window do not start duplicate loads.
        /// </summary>
        private static   bool        isLoading;
        private static   SceneLoader _instance;
        /// <summary>
        /// Shows whether the queue has entries; it is updated when an entry is added and on each
        /// LoadLevel frame.
        /// </summary>
        public static    bool        IsActive = false;
        [SerializeField] GameObject  Panel;
        public           Slider      loadingProgress;
        #pragma warning disable 0414
        [Obsolete(" Use: private IEnumerator loading")]
        private IEnumerator _loading;
        #pragma warning restore 0414
        /// <summary>
        /// Pending scenes in request order. An entry leaves when its operation reports isDone or
        /// when sceneLoaded names its scene.
        /// </summary>
        private List<PairStringOperation> m_scenesToLoad = new List<PairStringOperation> ();
        /// <summary>
        /// Entries that finished during this frame's scan. They are removed after the loop so the
        /// indexes stay valid during it.
        /// </summary>
        private List<PairStringOperation> _loaded        = new List<PairStringOperation>();

        public static string Name => "loadingScene";

        public static SceneLoader Instance
        {
            get
            {
                // A loader already present in an open scene is used before any attempt to load the
                // loader scene.
                if (_instance == null) _instance = FindObjectOfType<SceneLoader>();
                if (_instance == null && !isLoading)
                                      {
                                          isLoading                        = true;
                                          SceneManager.sceneLoaded         += _sceneLoaded;
                                          SceneManager.LoadScene(Name, LoadSceneMode.Additive);
                                          Debug.LogWarning($"[SceneLoader] Instance Loading Scene : {Name}");
                                      }
                // Null while the loader scene is still loading.
                return _instance;
            }
        }

        #region Static Wrappers

        /// <summary>
        /// Waits frame by frame until the loader exists, then queues every name. LoadSceneAsync
        /// drops duplicates and scenes that are already loaded.
        /// </summary>
        static IEnumerator Loading(string[] scenesToLoad)
        {
            while (Instance == null) yield return null;
            foreach (var scene in scenesToLoad) Instance.LoadSceneAsync(scene);
        }

        public static IEnumerator Loading(string sceneToLoad, Action OnFinish = null)
        {
            while (Instance == null) yield return null;
            Instance.LoadSceneAsync(sceneToLoad);
            // Waits only for this scene, not for the whole queue, before running OnFinish.
            yield return new WaitUntil(() => SceneManager.GetSceneByName(sceneToLoad).isLoaded);
            if (OnFinish != null) OnFinish();
        }

        public static void LoadSceneNoManage(string           sceneName,
                                             LoadSceneMode    mode = LoadSceneMode.Additive)
        {
            // Skips the queue, the panel and the check against pending entries; only a scene that
            // is already loaded is skipped.
            if (!SceneManager.GetSceneByName(sceneName).isLoaded) SceneManager.LoadScene(sceneName, mode);
        }

        #endregion

        /// <summary>
        /// Exposes the live queue. Assigning a new list replaces what LoadLevel and
        /// ListenLoadScenes scan.
        /// </summary>
        public List<PairStringOperation> _scenesToLoad
        {
            get { return m_scenesToLoad; }
            set { m_scenesToLoad = value; }
        }

        public void LoadSceneAsync(string            sceneName,
                                   LoadSceneMode     mode = LoadSceneMode.Additive)
        {
            // A null or empty name is rejected with an error and nothing is queued.
            if (string.IsNullOrEmpty(sceneName))
                                          {
                                              Debug.LogError("sceneName == null");
                                              return;
                                          }
            if (!SceneManager.GetSceneByName(sceneName).isLoaded)
                                               {
                                                   // The duplicate check compares exact, case-sensitive
                                                   // names. For example, asking for "Weather" again
                                                   // while its first request is pending only logs a
                                                   // warning.
                                                   if (_scenesToLoad.All(x => x.sceneName != sceneName))
                                                         {
                                                             _scenesToLoad.Add(new PairStringOperation(sceneName) {mode =
                                                                                                                       mode});
                                                             // Always true at this point because an entry was
                                                             // just added, so the panel appears as soon as the
                                                             // first scene is queued.
                                                             IsActive = !(m_scenesToLoad.Count == 0);
                                                             Panel.SetActive(IsActive);
                                                             // One LoadLevel coroutine serves the whole queue. A
                                                             // new one starts only after the previous one has set
                                                             // loading back to null.
                                                             if (loading == null)
                                                                         {
                                                                             loading = LoadLevel();
                                                                             StartCoroutine(loading);
                                                                         }
                                                         }
                                                   else Debug.LogWarning("Scene " + sceneName + "is already loading");
                                               }
        }

        /// <summary>
        /// Synchronous load that bypasses the queue. OnFinish runs right after the call, while
        /// Unity finishes a LoadScene only on the next frame.
        /// </summary>
        public void LoadScene(string         sceneName,
                              LoadSceneMode  mode = LoadSceneMode.Additive,
                              Action         OnFinish = null)
        {
            if (string.IsNullOrEmpty(sceneName))
                                          {
                                              Debug.LogError("sceneName == null");
                                              return;
                                          }
            if (!SceneManager.GetSceneByName(sceneName).isLoaded)
                                               {
                                                   // A scene that is pending in the queue is not loaded
                                                   // again synchronously.
                                                   if (_scenesToLoad.All(x => x.sceneName != sceneName))
                                                         {
                                                             SceneManager.LoadScene(sceneName, mode);
                                                             if (OnFinish != null) OnFinish();
                                                         }
                                                   else Debug.LogWarning("Scene " + sceneName + "is already loading");
                                               }
        }

        #region Method

        public void OnEnable()
        {
            // Subscribed only while the loader is enabled, so a disabled loader stops removing
            // queue entries when scenes load.
            SceneManager.sceneLoaded += ListenLoadScenes;
            // Hides the panel when the loader is enabled with an empty queue.
            if (_scenesToLoad.Count == 0) Panel.SetActive(false);
        }

        public void OnDisable()
        {
            SceneManager.sceneLoaded -= ListenLoadScenes;
        }

        private void ListenLoadScenes(Scene scene, LoadSceneMode mode)
        {
            // Removes entries by name, ignoring letter case, for any scene Unity loads, whether
            // this queue, BundlesLoader or other code started it. For example, a loaded
            // "globalmap" removes a pending "GlobalMap" entry.
            _scenesToLoad.RemoveAll(x => string.Equals(x.sceneName.ToLower(), scene.name.ToLower()));
            Debug.Log("[SceneLoader] -> Loaded " + scene.name);
            if (_scenesToLoad.Count == 0) Panel.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Handle of the running LoadLevel coroutine; null when none is running.
        /// </summary>
        private IEnumerator loading
        {
            get { return _loading; }
            set { _loading = value; }
        }

        /// <summary>
        /// Runs until the queue is empty and scans every entry once per frame.
        /// </summary>
        private IEnumerator LoadLevel()
        {
            IsActive = _scenesToLoad.Count > 0;
            // Slider value: the progress of the last unfinished operation seen in a scan. When no
            // operation is unfinished, the value from an earlier frame is kept.
            float min = 0;
            while (_scenesToLoad.Count > 0)
            {
                for (var i = 0; i < _scenesToLoad.Count; i++)
                {
                    // An entry with neither an operation nor a bundle coroutine has not been
                    // started yet.
                    if ((_scenesToLoad[i].bundleLoading == null) && (_scenesToLoad[i].operation == null))
                    {
                        _scenesToLoad[i].operation =
                            SceneManager.LoadSceneAsync(_scenesToLoad[i].sceneName,
                                                                   _scenesToLoad[i].mode);
                        if (_scenesToLoad[i].operation != null)
                                                   Debug.Log(string.Format("[SceneLoader] -> Load Started '{0}'",                                                                                    _scenesToLoad[i].sceneName));
                    }

                    // Still having no operation after the attempt means SceneManager did not start
                    // the load, so the scene goes to BundlesLoader instead. Such entries never get
                    // an operation and leave the queue only through ListenLoadScenes.
                    if ((_scenesToLoad[i].operation == null) && (_scenesToLoad[i].bundleLoading == null))
                    {
                        Debug.Log(string.Format("[SceneLoader] -> BundlesLoader : Load Started " +                                                     _scenesToLoad[i].sceneName));
                        _scenesToLoad[i].bundleLoading =
                            BundlesLoader.Instance.LoadSceneAnync(_scenesToLoad[i].sceneName,
                                                                             _scenesToLoad[i].mode, null);
                        StartCoroutine(_scenesToLoad[i].bundleLoading);
                    }

                    // Only entries with an operation are checked here. Finished ones are
                    // collected, and the progress of the others feeds min.
                    if (_scenesToLoad[i].operation != null)
                        if (_scenesToLoad[i].operation.isDone)
                         {
                             Debug.Log(string.Format("[SceneLoader] -> Load Finished: {0}]", _scenesToLoad[i].sceneName));
                             _loaded.Add(_scenesToLoad[i]);
                         }
                        else min = _scenesToLoad[i].operation.progress;
                }

                // Removing an entry that ListenLoadScenes has already taken out finds nothing and
                // has no effect.
                for (var i = 0; i < _loaded.Count; i++)
                {
                    _scenesToLoad.Remove(_loaded[i]);
                    Debug.Log(string.Format("[Scene To Load: {0}]", _scenesToLoad.Count));
                }

                IsActive = !(m_scenesToLoad.Count == 0);
                Panel.SetActive(IsActive);
                _loaded.Clear();
                loadingProgress.value = min;
                yield return null;
            }

            // Clearing loading lets the next LoadSceneAsync call start a new coroutine.
            IsActive = _scenesToLoad.Count > 0;
            loading  = null;
        }
    }

    /// <summary>
    /// One queued scene. The operation and bundleLoading fields record which of the two load paths
    /// was started.
    /// </summary>
    public class PairStringOperation
    {
        public string             sceneName;
        public AsyncOperation     operation;
        public IEnumerator        bundleLoading;
        public LoadSceneMode      mode;

        public PairStringOperation(string sceneName)
        {
            this.sceneName = sceneName;
        }
    }
}
