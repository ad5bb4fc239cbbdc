/*
 * Makes a fire spirit relight flames again and again. On each pass it asks FireSpirit.SetTarget
 * for a flame. If it gets one, it walks to the flame's road point, faces it, and plays "attack" to
 * the end. Then it activates and resets the flame and releases it. With no target, it walks to a
 * random free road point and tries again on the next frame. OnStateExit releases a target it still
 * holds.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class FireSpiritBehaviorState : BaseState
    {
        private readonly FireSpirit _fireSpirit;
        private InteractableObject _targetFlame;

        public FireSpiritBehaviorState(FireSpirit fireSpirit)
        {
            _fireSpirit = fireSpirit;
        }

        public override IEnumerator Tick()
        {
            while (true)
            {
                _targetFlame = _fireSpirit.SetTarget();
                if (_targetFlame != null)
                {
                    yield return _fireSpirit.CharacterController.MoveToPoint(_targetFlame.RoadPoint, true);
                    _fireSpirit.CharacterController.SetDirection(_targetFlame.transform.position, false);
                    _fireSpirit.CharacterController.Animator.Play("attack");

                    // Waiting one frame lets the attack clip start before its normalized time is
                    // read.
                    yield return null;

                    while (_fireSpirit.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                    {
                        yield return null;
                    }
                    // The flame object is activated before ResetMe is called.
                    _targetFlame.gameObject.SetActive(true);
                    _targetFlame.ResetMe();
                    _fireSpirit.ReleaseTarget(_targetFlame);
                }
                else
                {
                    yield return _fireSpirit.CharacterController.MoveToPoint(
                        CWaypoints.Instance.GetRandomFreePoint(_fireSpirit.CharacterController.CurrentRoadPoint, true),
                        true);
                    _fireSpirit.CharacterController.StopMoving();
                    yield return null;
                }
            }
        }

        public override void OnStateExit()
        {
            // The field is cleared after release, so a later exit does not release the same flame
            // a second time.
            if (_targetFlame != null)
            {
                _fireSpirit.ReleaseTarget(_targetFlame);
                _targetFlame = null;
            }
        }
    }
}
