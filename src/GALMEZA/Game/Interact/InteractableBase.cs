using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace GALMEZA.Game.Interact
{
    /// <summary>
    /// Something the player can use: its name in the use menu and what a use does (OnUse).
    /// </summary>
    public class InteractableBase : MonoBehaviour
    {
        public static readonly List<InteractableBase> Enabled = new List<InteractableBase>();

        public string MenuName;
        public UnityEvent OnUse = new UnityEvent();

        void OnEnable() => Enabled.Add(this);
        void OnDisable() => Enabled.Remove(this);

        public virtual void Use()
        {
            Debug.Log("[Interact] Use " + MenuName);
            OnUse.Invoke();
        }
    }
}
