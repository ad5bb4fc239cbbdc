/*
 * Worker state that plays the optional awake animation, facing front, and then hands the worker
 * back to its default state.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class AwakeAnimationState : BaseState
    {
        private static readonly int Awakening = Animator.StringToHash("awake");
        private float _duration = 0.0f;

        private readonly IWorker _worker;
        
        public AwakeAnimationState(IWorker worker)
        {
            _worker = worker;
        }
        
        public override IEnumerator Tick()
        {
            // Waits one frame before checking or playing the animation.
            yield return null;
            // A worker without an awake state on layer 0 goes straight to its default state.
            if (_worker.CharacterController.Animator.HasState(0, Awakening))
            {
                _worker.CharacterController.RotateFace();
                _worker.CharacterController.Animator.Play(Awakening);
                // Waits a frame so the animator reports the awake state before its normalized time
                // is polled until it reaches 1.
                yield return null;
                while (_worker.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
                {
                    yield return null;
                }
            }
            _worker.ToDefaultState();
        }
    }
}
