/*
 * Loads companion scenes whenever a base scene finishes loading. The subscription in OnEnable and
 * removal in OnDisable tie this listening to the component being enabled. For each loaded scene,
 * LoadDependencies finds the first entry whose BaseScene matches and queues every referenced scene
 * through SceneLoader, which drops scenes already loaded or pending.
 */
using System.Linq;
using GALMEZA.Portable.Singletons;
using UnityEngine.SceneManagement;

namespace GALMEZA.Reusable.SceneLoader
{
    public class SceneLoaderReferencies : SingletonMonoBehaviour<SceneLoaderReferencies>
    {
        
        /// <summary>
        /// For example, when GameScene loads, Weather, GlobalMap and UseManager are queued; any of
        /// them still loaded from MenuScene is skipped by LoadSceneAsync.
        /// </summary>
        public PairStringStringArray[] SceneReferencies = new[]
                                                {
                                                    new PairStringStringArray
                                                        {
                                                            BaseScene       = "MenuScene",
                                                            ReferecedScenes = new[] {"Weather", "GlobalMap"}
                                                        },
                                                    new PairStringStringArray
                                                        {
                                                            BaseScene       = "GameScene",
                                                            ReferecedScenes = new[] {"Weather", "GlobalMap", "UseManager"}
                                                        }
                                                };

        private void OnEnable()
        {
            SceneManager.sceneLoaded += LoadDependencies;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= LoadDependencies;
        }

        private void LoadDependencies(Scene scene, LoadSceneMode mode)
        {
            PairStringStringArray pairStringStringArray =
                SceneReferencies.FirstOrDefault(x => x.BaseScene == scene.name);
            // Scenes without an entry match nothing and start no further loads. This includes the
            // referenced scenes themselves when they load.
            if (pairStringStringArray != null)
                foreach (var sceneRef in pairStringStringArray.ReferecedScenes)
                    SceneLoader.Instance.LoadSceneAsync(sceneRef);
        }
    }
}
