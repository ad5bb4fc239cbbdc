/*
 * The wolf patrols forever in a loop. At each waypoint, it stops and waits 1 to 3 seconds, then
 * hunts. Hunting takes the werewolf's target, follows it until FollowTarget ends, scares it and
 * releases it. If the wolf has a SummonPrefab and has not yet summoned, it plays "summon" to the
 * end and makes its spawn point summon SummonCount copies.
 */
using System.Collections;
using UnityEngine;

namespace game {
    public class WolfBehaviorState : BaseState {
        /// <summary>
        /// This hash is computed once for all wolves, so Play does not have to hash the name on
        /// every summon.
        /// </summary>
        private static readonly int SummonAction = Animator.StringToHash("summon");

        private readonly Wolf _wolf;
        private IWorker _target;

        public WolfBehaviorState(Wolf wolf) {
            _wolf = wolf;
        }

        public override IEnumerator Tick() {
            while (true) {
                // PatrolIndex lives on the wolf and wraps to zero past the last waypoint, so the
                // route continues across state changes.
                if (_wolf.PatrolIndex >= _wolf.PatrolWaypoints.Count) {
                    _wolf.PatrolIndex = 0;
                }

                yield return _wolf.CharacterController.MoveToPoint(_wolf.PatrolWaypoints[_wolf.PatrolIndex]);
                _wolf.PatrolIndex++;
                _wolf.CharacterController.StopMoving();
                // This gives a pause between 1 and 3 seconds.
                var watchTime = 2f + Random.Range(-1f, 1f);
                yield return new WaitForSeconds(watchTime);
                yield return HuntForWorkers();
            }

            // ReSharper disable once IteratorNeverReturns
        }

        private IEnumerator HuntForWorkers() {
            _target = _wolf.GetWorkerTarget();

            // With no target available, the hunt ends at once and the patrol goes on.
            if (_target == null) {
                yield break;
            }

            // This call has no stop condition, so the wolf follows the target until FollowTarget
            // ends by its own rules.
            yield return _wolf.CharacterController.FollowTarget(_target.CharacterController);
            _wolf.CharacterController.StopMoving();
            ((IScare) _target).ScareMe();
            _wolf.ReleaseWorkerTarget(_target);

            // The IsSummoned check guards the summon, which runs only while IsSummoned is false.
            // Whatever sets it to true is not part of this class.
            if (_wolf.SummonPrefab != null && !_wolf.IsSummoned) {
                yield return Summon();
            }
        }

        private IEnumerator Summon() {
            _wolf.CharacterController.Animator.Play(SummonAction);
            // One frame lets the Animator enter "summon" before its normalized time is read.
            yield return null;

            var normalizedTime = _wolf.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            while (normalizedTime < 1f) {
                yield return null;
                normalizedTime = _wolf.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }

            _wolf.SpawnPoint.Summon(_wolf.SummonPrefab, _wolf.SummonCount);
        }

        public override void OnStateEnter() {
            _wolf.CharacterController.StopMoving();
        }

        public override void OnStateExit() {
            // Releasing on exit frees the target even if the hunt was cut short. _target may be
            // null here, or already released.
            _wolf.ReleaseWorkerTarget(_target);
        }
    }
}
