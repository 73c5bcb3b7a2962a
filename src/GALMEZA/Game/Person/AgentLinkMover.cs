using UnityEngine;

namespace GALMEZA.Game.Person
{
    /// <summary>
    /// Carries a NavMeshAgent across off-mesh links; DesiredVelovicty is its velocity on the link being
    /// crossed. The navigation here has no off-mesh links, so no link is ever crossed.
    /// </summary>
    public class AgentLinkMover : MonoBehaviour
    {
        public Vector3 DesiredVelovicty;
    }
}
