/*
 * Makes a shroom's main behaviour ShroomBehaviorState.
 */
using UnityEngine;

namespace game
{
    public class Shroom : CEnemy
    {
        public override void GoToMainState()
        {
            StateMachine.SetState(new ShroomBehaviorState(this));
        }
    }
}
