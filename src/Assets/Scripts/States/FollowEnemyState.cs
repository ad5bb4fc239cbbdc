/*
 * Worker state that runs after an enemy and then engages it, unless the route becomes dangerous.
 * Entry sets run speed, plays the attack-order sound, and subscribes to the enemy's defeat and to
 * cancellation of the interaction; both send the worker back to its default state. Exit removes
 * those subscriptions.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class FollowEnemyState : BaseState
    {
        private readonly IWorker _worker;
        private readonly IEnemy _enemy;

        public FollowEnemyState(IWorker worker, IEnemy enemy)
        {
            _worker = worker;
            _enemy = enemy;
        }

        public override IEnumerator Tick()
        {
            bool unreachable = false;
            // The callback reports whether a dangerous point lies between the worker's road point
            // and its current target's road point. The result is stored in unreachable for use
            // after the follow ends.
            yield return _worker.CharacterController.FollowTarget(_enemy.CharacterController, () =>
            {
                unreachable = _worker.CharacterController.Waypoints.GetRoadDangerousPoint(
                    _worker.CharacterController.CurrentRoadPoint,
                    _worker.CurrentTarget.RoadPoint) != null;
                return unreachable;
            });
            // A reachable enemy is told the worker has arrived; otherwise the interaction is
            // cancelled, which also fires OnInteractionCanceled.
            if (!unreachable)
            {
                _enemy.OnWorkerArrived(_worker);
            }
            else
            {
                (_enemy as IWorkerTarget).CancelInteraction();
            }
        }

        public override void OnStateEnter()
        {
            _enemy.OnDefeated.AddListener(OnDefeated);
            _worker.SetSpeedMode(WorkerSpeedMode.RUN);
            (_enemy as IWorkerTarget)?.CancelInteractionDelegates.Add(OnInteractionCanceled);
            GameController.Instance.GetSoundManager().PlayOneShotSound(_worker.Config.AttackOrderReceiveSound);
        }
        
        public override void OnStateExit()
        {
            (_enemy as IWorkerTarget)?.CancelInteractionDelegates.Remove(OnInteractionCanceled);
            _enemy.OnDefeated.RemoveListener(OnDefeated);
        }

        private void OnDefeated(IEnemy enemy)
        {
            _worker.ToDefaultState();
        }
        
        private void OnInteractionCanceled()
        {
            _worker.ToDefaultState();
        }
    }
}
