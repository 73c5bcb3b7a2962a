/*
 * Raises a static, argument-free event whenever an animator enters a state using this behaviour,
 * but only for animators whose fireEvents is on.
 */
using System;
using UnityEngine;

namespace GALMEZA.Game.Person.AnimatorEvents
{
    public class AttackAnimatorEvents : StateMachineBehaviour
    {

        public static event Action OnDefaultStateEnter;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (animator.fireEvents)
            {
                OnDefaultStateEnter?.Invoke();
            }
        }
    }
}
