using GALMEZA.Game.SaveLoadModule;
using UnityEngine;

namespace GALMEZA.Game.Build
{
    /// <summary>
    /// A building the player places; placing registers it with SaveController under its handler id.
    /// </summary>
    public class BuildObject : MonoBehaviour
    {
        public InstanceSave InstanceSave
        {
            get { return GetComponent<InstanceSave>(); }
        }

        /// <summary>
        /// A newly placed building gets an id no registered building holds; a loaded one keeps its saved id.
        /// </summary>
        public void Place(InstanceSave instanceSave, bool isLoaded)
        {
            if (instanceSave == null)
            {
                SaveController.Instance.AddObject(gameObject, gameObject.GetInstanceID());
                return;
            }
            if (!isLoaded)
            {
                instanceSave.InitializeHandler(id =>
                    SaveController.Instance.objects.ContainsKey(id) && SaveController.Instance.objects[id] != gameObject);
            }
            SaveController.Instance.AddObject(gameObject, instanceSave.HandlerId);
        }
    }
}
