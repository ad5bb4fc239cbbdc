/*
 * Hero worker whose default state is the wandering IdleState.
 */
using UnityEngine;

namespace game
{
    public class BaseHero : AbstractWorker
    {
        public override void ToDefaultState()
        {
            CharacterController.StateMachine.SetState(new IdleState(this));
        }
    }
}
