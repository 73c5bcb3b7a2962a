using UnityEngine;

namespace GALMEZA.Game.Person
{
    /// <summary>
    /// Animates a character's movement: the move, in the character's own axes, goes to the animator's
    /// "Horizontal" and "Vertical" (halved when walking); LookAt turns the character about the vertical axis.
    /// Whatever moves the character (a NavMeshAgent, root motion) moves its transform.
    /// </summary>
    public class PersonController : MonoBehaviour
    {
        public Animator _animator;

        /// <summary>Runs along a world-space velocity.</summary>
        public void MoveTo(Vector3 velocity)
        {
            Vector3 local = transform.InverseTransformDirection(Vector3.ClampMagnitude(velocity, 1));
            Move(local.x, local.z, PersonInput.PersonMoveState.Run);
        }

        public void Move(float horizontal, float vertical, PersonInput.PersonMoveState state)
        {
            float scale = state == PersonInput.PersonMoveState.Run ? 1f : 0.5f;
            _animator.SetFloat("Horizontal", horizontal * scale);
            _animator.SetFloat("Vertical", vertical * scale);
        }

        public void LookAt(Vector3 position)
        {
            Vector3 direction = position - transform.position;
            direction.y = 0;
            if (direction != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(direction);
            }
        }
    }
}
