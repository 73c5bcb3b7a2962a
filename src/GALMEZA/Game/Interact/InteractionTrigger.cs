using System.Linq;
using GALMEZA.Portable;
using GALMEZA.Portable.Singletons;

namespace GALMEZA.Game.Interact
{
    /// <summary>
    /// The player's reach: Closest is the nearest enabled interactable within Radius, or null; the
    /// options under a state machine are reached through it.
    /// </summary>
    public class InteractionTrigger : SingletonMonoBehaviour<InteractionTrigger>
    {
        public float Radius = 2f;

        public InteractableBase Closest => transform.position.Closest(InteractableBase.Enabled.Where(x => x
            && (x.transform.position - transform.position).magnitude <= Radius
            && !(x.transform.parent && x.transform.parent.GetComponentInParent<InteractableStateMachine>())).ToList());
    }
}
