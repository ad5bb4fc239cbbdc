/*
 * Plays a dragon's full flight: it places the dragon at the start point, plays a take-off
 * animation, flies straight to the destination, then plays a landing animation. Once the landing
 * clip finishes, the dragon faces forward and goes to an EmptyState.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class DragonFlyState : BaseState
    {
        private readonly Dragon _dragon;
        private Vector3 _startPoint;
        private Vector3 _destinationPoint;

        public DragonFlyState(Dragon dragon, Vector3 startPoint, Vector3 destinationPoint)
        {
            _dragon = dragon;
            _startPoint = startPoint;
            _destinationPoint = destinationPoint;
        }

        public override IEnumerator Tick()
        {
            _dragon.SetCurrentPosition(_startPoint);

            _dragon.Animator.Play("start_fly");
            // Waits one frame after Play so the animator has switched clips.
            yield return null;
            // An attacking dragon sets off at once, and its boxes appear 3 seconds later while it
            // flies; any other type waits 1 second before moving.
            if (_dragon.Type == Dragon.DragonBehaviorType.ATTACKING)
            {
                _dragon.ExecAfterDelay(() => { _dragon.BoxesHolder.gameObject.SetActive(true); }, 3f);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }

            yield return _dragon.MoveStraightToPoint(_destinationPoint, false);

            _dragon.Animator.Play("stop_fly");
            // This frame wait lets GetCurrentAnimatorStateInfo report stop_fly rather than the
            // previous clip, so the loop below measures the landing clip.
            yield return null;
            while (_dragon.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }

            _dragon.RotateFace();
            _dragon.StateMachine.SetState(new EmptyState());
        }
    }
}
