/*
 * The shroom walks its patrol path once, stops, and turns on its poison cloud child. Leaving the
 * state stops it and turns the cloud off again.
 */
using System.Collections;
using System.Collections.Generic;

namespace game {
    public class ShroomBehaviorState : BaseState {
        private readonly Shroom _shroom;
        private readonly List<Point> _path;
        private int _currentPathIndex;
        /// <summary>
        /// This is looked up in OnStateEnter with includeInactive true, so a cloud that starts
        /// disabled is still found. OnStateEnter must therefore run before Tick and OnStateExit use
        /// it.
        /// </summary>
        private PoisonCloudSpell _poisonCloud;

        public ShroomBehaviorState(Shroom shroom) {
            _shroom = shroom;
            _path = _shroom.PatrolWaypoints;
        }

        public override IEnumerator Tick() {
            _currentPathIndex = 0;
            // Each point is reached before the next is started. An empty path turns the cloud on
            // at once.
            while (_currentPathIndex < _path.Count) {
                yield return _shroom.CharacterController.MoveToPoint(_path[_currentPathIndex]);
                _currentPathIndex++;
            }

            _shroom.CharacterController.StopMoving();
            _poisonCloud.gameObject.SetActive(true);
        }

        public override void OnStateEnter() {
            _poisonCloud = _shroom.GetComponentInChildren<PoisonCloudSpell>(true);
        }

        public override void OnStateExit() {
            _shroom.CharacterController.StopMoving();
            _poisonCloud.gameObject.SetActive(false);
        }
    }
}
