using System;
using UnityEngine;

namespace GALMEZA.Game.Person
{
    /// <summary>
    /// Sits on the player's object and tells the game when the player starts and on each update.
    /// </summary>
    public class PlayerStats : MonoBehaviour
    {
        public static event Action OnPlayerStart;
        public static event Action OnPlayerUpdate;

        private void Start()
        {
            if (OnPlayerStart != null)
                OnPlayerStart();
        }

        private void Update()
        {
            if (OnPlayerUpdate != null)
                OnPlayerUpdate();
        }
    }
}
