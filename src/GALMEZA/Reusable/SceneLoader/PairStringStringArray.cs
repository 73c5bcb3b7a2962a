/*
 * Maps a base scene name to the scenes loaded along with it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GALMEZA.Reusable.SceneLoader
{
    public class PairStringStringArray
    {
        public string   BaseScene;
        public string[] ReferecedScenes;
    }
}
