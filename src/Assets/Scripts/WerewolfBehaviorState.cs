/*
 * The werewolf patrols until it can chase a target. While this state is active,
 * TargetWatchCoroutine fills _target from the werewolf whenever it is null. Tick cycles through
 * PatrolWaypoints, pausing 1 to 3 seconds at each point, until CanFollowTarget holds. It then
 * follows the target until it can no longer follow. If the target can still be followed at the
 * end, it applies an endless WerewolfEffect and switches to EnemyAnimatedScareState. Otherwise, it
 * goes back to the main state.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace game {
    public class WerewolfBehaviorState : BaseState {
        private readonly Werewolf _werewolf;
        private IWorker _target;
        private Coroutine _targetWatchCoroutine;

        public WerewolfBehaviorState(Werewolf werewolf) {
            _werewolf = werewolf;
        }

        public override IEnumerator Tick() {
            // The condition is checked again after each leg of the patrol, so a target found by
            // the watcher during a walk is acted on at the next check.
            while (!CanFollowTarget(_target)) {
                // PatrolIndex is stored on the werewolf, so the patrol picks up where the last
                // behavior state left off. The index wraps to zero when it runs past the end.
                if (_werewolf.PatrolIndex >= _werewolf.PatrolWaypoints.Count) {
                    _werewolf.PatrolIndex = 0;
                }

                yield return _werewolf.CharacterController.MoveToPoint(_werewolf.PatrolWaypoints[_werewolf.PatrolIndex]);

                if (!CanFollowTarget(_target)) {
                    _werewolf.CharacterController.StopMoving();
                    yield return null;

                    var watchTime = Random.Range(1f, 3f);
                    // The pause ends early as soon as the watcher assigns a target. For example, a
                    // random 2.4 s pause can end after a single frame.
                    while (watchTime > 0 && _target == null) {
                        watchTime -= Time.deltaTime;
                        yield return null;
                    }

                    _werewolf.PatrolIndex++;
                }
            }

            yield return null;

            // The chase ends as soon as the predicate says the target can no longer be followed.
            yield return _werewolf.CharacterController.FollowTarget(_target.CharacterController, () => !CanFollowTarget(_target));

            if (_target == null || !CanFollowTarget(_target)) {
                _werewolf.GoToMainState();
                yield break;
            }

            // With a duration of float.MaxValue, the effect does not run out by itself.
            _target.CharacterController.ApplyEffect(new WerewolfEffect(_target.CharacterController, float.MaxValue));
            _werewolf.StateMachine.SetState(new EnemyAnimatedScareState(_werewolf, _target));
        }

        public override void OnStateEnter() {
            _targetWatchCoroutine = _werewolf.CharacterController.StartCoroutine(TargetWatchCoroutine());
        }

        private bool CanFollowTarget(IWorker target) {
            if (_target == null) {
                return false;
            }

            // A target can be followed only if there is no dangerous road point between the two
            // current road points and the werewolf can see it. It must also be an IScare that can
            // be scared now.
            var noObstacles = CWaypoints.Instance.GetRoadDangerousPoint(
                                  _werewolf.CharacterController.CurrentRoadPoint,
                                  target.CharacterController.CurrentRoadPoint, true) == null &&
                              _werewolf.GetVisibleWorkersWithInterface<IScare>().Contains(target);

            return (_target is IScare scareTarget) && scareTarget.CanBeScared && noObstacles;
        }

        public override void OnStateExit() {
            // The watch coroutine was started on the CharacterController, so it is stopped there.
            _werewolf.CharacterController.StopCoroutine(_targetWatchCoroutine);
            _werewolf.ReleaseWorkerTarget();
        }

        private IEnumerator TargetWatchCoroutine() {
            while (true) {
                if (_target == null) {
                    _target = _werewolf.GetWorkerTarget();
                }

                yield return null;
            }
        }
    }
}
