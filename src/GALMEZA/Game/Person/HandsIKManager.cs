using GALMEZA.Game.DataBase;
using UnityEngine;

namespace GALMEZA.Game.Person
{
    /// <summary>
    /// The hands' IK targets: one pair (an object holding both hands' targets) per AttackType, in its
    /// order; the pair of the weapon in hand is the active one.
    /// </summary>
    public class HandsIKManager : MonoBehaviour
    {
        public GameObject[] Pairs;

        public void SetActivePair(Weapon weapon)
        {
            for (int i = 0; i < Pairs.Length; i++)
                Pairs[i].SetActive(i == (int)weapon.AttackType);
        }
    }
}
