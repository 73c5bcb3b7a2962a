using System.Linq;

namespace GALMEZA.Game.Interact
{
    /// <summary>
    /// An interactable with options (interactables on its children); those active now are offered.
    /// </summary>
    public class InteractableStateMachine : InteractableBase
    {
        public InteractableBase[] Options;

        public InteractableBase[] GetAllActive() => Options.Where(x => x && x.isActiveAndEnabled).ToArray();
    }
}
