using System;
using GALMEZA.Reusable;
using UnityEngine;

namespace GALMEZA.Game.Person
{
    /// <summary>
    /// The player's stamina: actions draw it, it comes back over time; each change is told as a
    /// fraction of the maximum, a draw of more than is left takes nothing and is told as a failure.
    /// </summary>
    public class PlayerStaminaManager : MonoBehaviour
    {
        public static event Action<float> OnStaminaPercentsChange;
        public static event Action OnStaminaDrowFailed;

        public RangedFloatValue Stamina = new RangedFloatValue(0, 100, 100);
        public float RestorePerSecond = 10f;

        void Update()
        {
            if (RestorePerSecond > 0 && Stamina.CurrentValue < Stamina.MaxValue)
                Change(RestorePerSecond * Time.deltaTime);
        }

        public bool Drow(float amount)
        {
            if (Stamina.CurrentValue < amount)
            {
                OnStaminaDrowFailed?.Invoke();
                return false;
            }
            Change(-amount);
            return true;
        }

        void Change(float delta)
        {
            Stamina.CurrentValue += delta;
            OnStaminaPercentsChange?.Invoke(Stamina.Percents);
        }
    }
}
