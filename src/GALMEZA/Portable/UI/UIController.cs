using UnityEngine;

namespace GALMEZA.Portable.UI
{
    /// <summary>
    /// A panel of the game's UI, known by its Name; SetActive shows or hides its object.
    /// </summary>
    public abstract class UIController : MonoBehaviour
    {
        public virtual ControllerNames Name => ControllerNames.None;

        public virtual void SetActive(bool state)
        {
            gameObject.SetActive(state);
        }
    }

    public enum ControllerNames
    {
        None,
        SettingsUIController,
        LevelController
    }
}
