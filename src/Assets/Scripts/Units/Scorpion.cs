/*
 * While patrolling, a scorpion checks each frame for a worker inside its threat-zone sphere that
 * can be stunned. When it finds one, it switches to ScorpionStunWorkerState for that worker.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class Scorpion : CEnemy
    {
        public InteractableObject StunPrefab;

        public override void GoToMainState()
        {
            StateMachine.SetState(new EnemyPatrolState(this));
        }

        protected override void Update()
        {
            // Only patrol looks for new victims; once the stun state takes over, this returns
            // early until patrol is entered again.
            if (StateMachine.CurrentState.GetType() != typeof(EnemyPatrolState)) return;

            var threatZone = Config.ThreatZoneCollider;
            // The zone is the collider's centre in world space together with its radius; Find
            // takes the first worker in the returned list that can be stunned.
            var workerCandidate = UnitController.GetWorkersInZoneWithInterface<IStun>(
                    threatZone.transform.TransformPoint(threatZone.center),
                    threatZone.radius)
                .Find(w => w.CanBeStunned);

            if (workerCandidate != null)
            {
                StateMachine.SetState(new ScorpionStunWorkerState(this, workerCandidate as IWorker));
            }
        }
    }
}
