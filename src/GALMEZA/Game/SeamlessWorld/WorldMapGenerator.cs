/*
 * Component that also runs in edit mode and holds inspector settings for building world map
 * scenes: two toggles, asset paths for the scenes and an XML map config, segment sizing values,
 * and lists of world segments and scene objects.
 */
using GALMEZA.Game.Environment;
using System.Collections.Generic;
using UnityEngine;

namespace GALMEZA.Game.SeamlessWorld
{
    [ExecuteInEditMode]
    public class WorldMapGenerator : MonoBehaviour
    {
        [Tooltip("ISLAND PARTS TO SCENE")]
        [SerializeField]
        private bool generateScenes;
        [Tooltip("FULL ISLAND TO SCENE")]
        [SerializeField]
        private bool CreateScenes;

        public const string path = "Assets/_Scenes/WorldMap/";

        public const string CONFIG_SAVE_PATH = "Assets/StreamingAssets/globalMap.xml";

        [Header("Not Works")]
        public int segmentScale = 100;
        public float groundZero = -9.99f;

        private List<SeamlessWorld> worldSegments = new List<SeamlessWorld>();
        [SerializeField]
        private List<GameObject> woldGameObjects = new List<GameObject>();
    }

}
