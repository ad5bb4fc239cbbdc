/*
 * Lets wolves claim working workers as targets, and makes sure no two wolves hold the same worker.
 * All wolves share one static map from a worker to the enemy that claimed it. GetWorkerTarget adds
 * claims to this map. ReleaseWorkerTarget frees a claim the wolf owns, and OnDestroy removes
 * whatever claim it still holds.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;

namespace game
{
    public class Wolf : CEnemy
    {
        private static readonly Dictionary<IWorker, IEnemy> WorkerTargetToEnemyDict =
            new Dictionary<IWorker, IEnemy>();

        public GameObject SummonPrefab;
        public int SummonCount;

        public override void GoToMainState()
        {
            StateMachine.SetState(new WolfBehaviorState(this));
        }

        public IWorker GetWorkerTarget()
        {
            var candidates = GetVisibleWorkersWithInterface<IScare>();
            if (candidates.Count == 0)
            {
                return null;
            }

            // Takes the first visible worker that is in WorkingState, not yet claimed, and
            // reachable by a road with no dangerous point.
            var workerCandidate = candidates.Find(w =>
                w.StateMachine.CurrentState.GetType() == typeof(WorkingState) &&
                !WorkerTargetToEnemyDict.ContainsKey(w) &&
                CWaypoints.Instance.GetRoadDangerousPoint(CharacterController.CurrentRoadPoint,
                    w.CharacterController.CurrentRoadPoint, true) == null
            );

            if (workerCandidate != null)
            {
                WorkerTargetToEnemyDict.Add(workerCandidate, this);
            }

            return workerCandidate;
        }

        public void ReleaseWorkerTarget(IWorker target)
        {
            if (target == null) return;
            // Freed only when this wolf is the owner, so a stale or foreign target passed in
            // changes nothing.
            if (WorkerTargetToEnemyDict.ContainsKey(target) && WorkerTargetToEnemyDict[target] == this)
            {
                WorkerTargetToEnemyDict.Remove(target);
            }
        }

        private void OnDestroy()
        {
            // Finds this wolf's claim by its value, so it can be removed without knowing which
            // worker it was.
            if (!WorkerTargetToEnemyDict.ContainsValue(this)) return;

            var worker = WorkerTargetToEnemyDict
                .FirstOrDefault(pair => pair.Value == this).Key;
            WorkerTargetToEnemyDict.Remove(worker);
        }
    }
}
