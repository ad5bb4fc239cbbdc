/*
 * Bear runs BearBehaviorState as its main state, ignores left-click targeting, and also resets its
 * InteractableObject when reset.
 */
using UnityEngine;

namespace game
{
    public class Bear : CEnemy
    {
        public override void GoToMainState()
        {
            StateMachine.SetState(new BearBehaviorState(this));
        }

        protected override void HandleInteraction()
        {
            
        }

        public override void Reset()
        {
            base.Reset();
            this.GetComponent<Interactable.InteractableObject>().ResetMe();
        }
    }
}
