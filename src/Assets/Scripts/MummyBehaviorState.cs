/*
 * The mummy's roaming loop. Each pass asks the mummy for a building target. If it gets one, it
 * walks to that building's resource drop point and switches to MummyBuildingState. Otherwise, it
 * wanders to a random free road point and tries again.
 */
using System.Collections;
using Interactable;

namespace game {
    public class MummyBehaviorState : BaseState {
        private readonly Mummy _mummy;

        /// <summary>
        /// This keeps the last building target, so OnStateExit can release it. It may be null if no
        /// building was ever found.
        /// </summary>
        private YankeeBuilding _targetBuilding;

        public MummyBehaviorState(Mummy mummy) {
            _mummy = mummy;
        }

        public override IEnumerator Tick() {
            while (true) {
                // The target is fetched again on every pass, so a building that becomes available
                // during wandering is picked up on the next pass.
                _targetBuilding = _mummy.SetBuildingTarget();

                if (_targetBuilding != null) {
                    yield return _mummy.CharacterController
                        .MoveToPoint(_targetBuilding.ResourcesDropPoint.Point, true);

                    _mummy.StateMachine.SetState(new MummyBuildingState(_mummy, _targetBuilding));
                    yield break;
                }

                var point = CWaypoints.Instance.GetRandomFreePoint(_mummy.CharacterController.CurrentRoadPoint, true);
                yield return _mummy.CharacterController.MoveToPoint(point, true);
                _mummy.CharacterController.StopMoving();

                // The one-frame pause stops the loop from running through several passes in one
                // frame.
                yield return null;
            }
        }

        public override void OnStateExit() {
            _mummy.ReleaseBuildingTarget(_targetBuilding);
        }
    }
}
