/*
 * Animator state behaviour that switches the animator's avatar to avatar_death whenever the state
 * it is attached to is entered.
 */
using UnityEngine;

namespace game
{
    public class ChangeAvatar : StateMachineBehaviour
    {
        public Avatar avatar_walk;
        public Avatar avatar_death;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.avatar = avatar_death;
        }
    }
}
