/*
 * While patrolling, a spirit picks the first visible worker that can be scared and switches to
 * PutWorkerIntoStoneState for that worker.
 */
using UnityEngine;

namespace game
{
    public class Spirit : CEnemy
    {
        public WorkerStonedState.StonedPrefabType AbilityPrefabType;

        protected override void Update()
        {
            if (StateMachine.CurrentState.GetType() != typeof(EnemyPatrolState)) return;

            var workerCandidate = GetVisibleWorkersWithInterface<IScare>().Find(w=>((IScare)w).CanBeScared);
            if (workerCandidate != null)
            {
                StateMachine.SetState(new PutWorkerIntoStoneState(this, workerCandidate));
            }
            
            // Called on every patrol frame, whether or not a worker was picked.
            ScareWorkers();
        }
    }
}
