using UnityEngine;

namespace GALMEZA.Game.SeamlessWorld
{
    /// <summary>
    /// One segment of the seamless world map, as WorldMapGenerator lists them.
    /// </summary>
    public class SeamlessWorld : MonoBehaviour
    {
    }
}
