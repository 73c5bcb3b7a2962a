using GALMEZA.Portable.Singletons;

namespace GALMEZA.Game.Interact
{
    /// <summary>
    /// Uses the interactable the player chose on the screen; nothing when there is none.
    /// </summary>
    public class ScreenUseController : SingletonMonoBehaviour<ScreenUseController>
    {
        public void Use(InteractableBase target)
        {
            if (target)
                target.Use();
        }
    }
}
