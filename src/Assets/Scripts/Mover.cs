/*
 * A character that stands idle until Move is called. It then walks, after Delay seconds, to the
 * road waypoint nearest TargetPoint.
 */
using DG.Tweening;
using UnityEngine;

namespace game {
    public class Mover : CharacterController {
        public GameObject TargetPoint;
        public float Delay;

        private void Start() {
            StartRotation = Quaternion.Euler(0, -90, 35.7f);

            // The idle state is set only if nothing has set a state yet, so an earlier Move call
            // is not overwritten.
            if (StateMachine.CurrentState == null) {
                StateMachine.SetState(new StandIdleState(this));
            }
        }

        public void Move() {
            // The nearest waypoint is looked up at call time, so a TargetPoint that has moved is
            // respected.
            StateMachine.SetState(new MoveToPointState(this, CWaypoints.Instance.GetNearPoint(TargetPoint.transform.position), Delay, false));
        }
    }
}
