// Stand-in for Unity's navigation (UnityEngine.AI): the agent walks a straight line to its destination
// at its speed each frame, stopping within the stopping distance; there is no mesh and no off-mesh link.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The whole world is walkable here, all of it in the Walkable area (area 0, the area a mesh is
        /// baked with): a mask that holds that area finds the point itself; any other finds nothing.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return (areaMask & 1) != 0;
        }
    }

    /// <summary>A MonoBehaviour here so that the player loop steps it (Update, before the scripts' LateUpdate).</summary>
    public class NavMeshAgent : MonoBehaviour
    {
        Vector3? _position; // the agent's own position, which the transform follows while updatePosition is on
        bool _hasPath;
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isOnOffMeshLink => false;
        public Vector3 destination { get; private set; }
        Vector3 Position => _position ?? transform.position;
        public float remainingDistance => _hasPath ? Vector3.Distance(Position, destination) : 0;
        public Vector3 desiredVelocity =>
            remainingDistance > stoppingDistance ? (destination - Position).normalized * speed : Vector3.zero;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            _hasPath = true;
            return true;
        }

        void Update()
        {
            if (updatePosition) _position = transform.position;
            Vector3 velocity = desiredVelocity;
            _position = Vector3.MoveTowards(Position, destination, velocity.magnitude * Time.deltaTime);
            if (updatePosition) transform.position = Position;
            if (updateRotation && velocity != Vector3.zero) transform.rotation = Quaternion.LookRotation(velocity);
        }
    }
}
