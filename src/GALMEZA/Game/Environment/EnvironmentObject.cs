using UnityEngine;

namespace GALMEZA.Game.Environment
{
    /// <summary>
    /// An object of the world that arrows can hit and that can be saved and respawned.
    /// </summary>
    public class EnvironmentObject : MonoBehaviour
    {
    }
}
