/*
 * Makes a werewolf hunt working workers and scare every worker that enters its area. All
 * werewolves share one static map from a targeted worker to the enemy that claimed it.
 * GetWorkerTarget adds a claim to this map, and ReleaseWorkerTarget removes the werewolf's own
 * claim; Reset and OnDestroy also call it. While in its main state, Update scans the threat zone
 * every frame and scares each worker it finds there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class Werewolf : CEnemy
    {
         /// <summary>
         /// Static, so claims are shared by all werewolves; each worker can be claimed by at most
         /// one enemy at a time.
         /// </summary>
         private static readonly Dictionary<IWorker, IEnemy> WorkerTargetToEnemyDict =
            new Dictionary<IWorker, IEnemy>();

        public override void GoToMainState()
        {
            StateMachine.SetState(new WerewolfBehaviorState(this));
        }

        public IWorker GetWorkerTarget()
        {
            // An empty list ends the search at once, with no claim made.
            var candidates = GetVisibleWorkersWithInterface<IScare>();
            if (candidates.Count == 0)
            {
                return null;
            }

            // A candidate must be in WorkingState, not yet claimed, and reachable by a road with
            // no dangerous point; the first worker that meets all three is taken.
            var workerCandidate = candidates.Find(w =>
                w.StateMachine.CurrentState.GetType() == typeof(WorkingState) &&
                !WorkerTargetToEnemyDict.ContainsKey(w) &&
                CWaypoints.Instance.GetRoadDangerousPoint(CharacterController.CurrentRoadPoint,
                    w.CharacterController.CurrentRoadPoint, true) == null
            );

            if (workerCandidate != null)
            {
                // The ContainsKey check above stops Add from seeing a duplicate key here.
                WorkerTargetToEnemyDict.Add(workerCandidate, this);
            }

            return workerCandidate;
        }

        public void ReleaseWorkerTarget()
        {
            // Removes only the entry this werewolf owns, found by looking its value up, so other
            // werewolves' claims stay as they are.
            if (!WorkerTargetToEnemyDict.ContainsValue(this)) return;

            var worker = WorkerTargetToEnemyDict
                .FirstOrDefault(pair => pair.Value == this).Key;
            WorkerTargetToEnemyDict.Remove(worker);
        }

        protected override void Update()
        {
            var aoeCollider = Config.ThreatZoneCollider;
            var currentBehaviourState = CharacterController.StateMachine.CurrentState.GetType();
            // Skips the area scare while the werewolf is hidden, has no threat collider, or is in
            // any state other than WerewolfBehaviorState.
            if (!CharacterController.IsVisible || aoeCollider == null ||
                currentBehaviourState != typeof(WerewolfBehaviorState))
            {
                return;
            }

            var workersInAoE = UnitController.GetWorkersInZoneWithInterface<IScare>(
                aoeCollider.transform.TransformPoint(aoeCollider.center),
                aoeCollider.radius);
            // Each worker that can be scared gets a WerewolfEffect with a duration of
            // float.MaxValue.
            workersInAoE.FindAll(w=>w.CanBeScared).ForEach(worker =>
                {
                    (worker as IWorker).CharacterController.ApplyEffect(
                        new WerewolfEffect((worker as IWorker).CharacterController, float.MaxValue));
                    // If the werewolf is not already in EnemyAnimatedScareState, the worker gets
                    // the animated scare; a worker reached while that state is current is scared
                    // directly with ScareMe.
                    if (CharacterController.StateMachine.CurrentState.GetType() != typeof(EnemyAnimatedScareState))
                    {
                        CharacterController.StateMachine.SetState(new EnemyAnimatedScareState(this, worker as IWorker));
                    }
                    else
                    {
                        worker.ScareMe();
                    }
                }
            );
        }

        /// <summary>
        /// Clears the werewolf's target claim, so a pooled or reused werewolf does not keep its old
        /// target.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            ReleaseWorkerTarget();
        }

        private void OnDestroy()
        {
            ReleaseWorkerTarget();
        }
    }
}
