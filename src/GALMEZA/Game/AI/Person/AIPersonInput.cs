/*
 * Steers a PersonController from a NavMeshAgent. The agent moves the transform but not its
 * rotation, and root motion and animator events are turned off. Each LateUpdate passes the agent's
 * desired velocity to the controller and turns the person toward a look target or the destination.
 */
using GALMEZA.Game.Person;
using UnityEngine;
using UnityEngine.AI;


namespace GALMEZA.Game.AI.Person
{
    [RequireComponent(typeof(PersonController))]
    [RequireComponent(typeof(AgentLinkMover))]
    public class AIPersonInput : MonoBehaviour
    {
        public NavMeshAgent agent;

        public PersonController _PersonController;

        public AgentLinkMover _linkMover;


        [SerializeField]
        Transform _lookTarget;
        public bool UpdateLook = false;
        public float remainingDistance;
        public void UpdateLookTarget(Vector3 position)
        {
            // Moves the look target transform itself, while SetTarget replaces the reference.
            _lookTarget.position = position;
        }

        [ContextMenu("Init")]
        private void Reset()
        {
            agent = GetComponentInChildren<NavMeshAgent>();
            _PersonController = GetComponent<PersonController>();
            _PersonController._animator.applyRootMotion = false;
            _linkMover = GetComponent<AgentLinkMover>();
            agent.updateRotation = false;
            agent.updatePosition = true;
        }

        private void Start()
        {
            // With fireEvents off, state behaviours such as AttackAnimatorEvents raise nothing for
            // this person.
            _PersonController._animator.fireEvents = false;
            _PersonController._animator.applyRootMotion = false;
            agent.updateRotation = false;
            agent.updatePosition = true;
        }

        private void LateUpdate()
        {
            remainingDistance = agent.remainingDistance;
            if (agent.remainingDistance > agent.stoppingDistance)
            {
                // During an off-mesh link the AgentLinkMover's velocity is used instead, when a
                // link mover is present.
                _PersonController.MoveTo(agent.isOnOffMeshLink && _linkMover ? _linkMover.DesiredVelovicty : agent.desiredVelocity);
            }
            else
            {
                // Within stopping distance, zero input stops the person.
                _PersonController.Move(0, 0, PersonInput.PersonMoveState.Run);
            }

            // An explicit look target wins; otherwise the person faces the destination only while
            // more than 2 units remain.
            if (UpdateLook)
            {
                _PersonController.LookAt(_lookTarget.position);
            }
            else if(agent.remainingDistance>2)
            {
                _PersonController.LookAt(agent.destination);
            }
        }

        public void SetTarget(Transform target)
        {
            _lookTarget = target;
        }

        [ContextMenu("UpdateDestination")]
        public void UpdateDestination()
        {
            // Does nothing without a look target.
            if(_lookTarget != null)
            {
                agent.SetDestination(_lookTarget.position);
            }
        }
    }
}
