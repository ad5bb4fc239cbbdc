/*
 * Worker state that faces the worker toward the screen and plays its happy animation. A worker
 * without that animation returns at once to its default state.
 */
using UnityEngine;

namespace game
{
    public class HappyAnimationState : BaseState
    {
        private static readonly int Happy = Animator.StringToHash("happy");
        
        private readonly IWorker _worker;
        
        public HappyAnimationState(IWorker worker)
        {
            _worker = worker;
        }

        public override void OnStateEnter()
        {
            _worker.CharacterController.SetDirection(_worker.transform.position - CommonIncludes.PlaneForwardDirection);
            // The state has no Tick, so a worker that plays the animation stays in this state
            // until other code changes its state.
            if (!_worker.CharacterController.Animator.HasState(0, Happy))
            {
                _worker.ToDefaultState();
                return;
            }
            _worker.CharacterController.Animator.Play(Happy);
        }
    }
}
