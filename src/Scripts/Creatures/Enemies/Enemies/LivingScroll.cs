/*
 * LivingScroll patrols, and while patrolling it switches to the animated scare state for the first
 * scarable worker found in its threat zone. The base state checks and the ScareWorkers loop do not
 * run for it.
 */
using UnityEngine;

namespace game
{
    public class LivingScroll : CEnemy
    {
        public override void GoToMainState()
        {
            StateMachine.SetState(new EnemyPatrolState(this));
        }

        protected override void Update()
        {
            if (StateMachine.CurrentState.GetType() != typeof(EnemyPatrolState))
            {
                return;
            }

            var zone = Config.ThreatZoneCollider;
            
            var scaryTarget = UnitController
                .GetWorkersInZoneWithInterface<IScare>(zone.transform.TransformPoint(zone.center), zone.radius)
                .Find(w => w.CanBeScared);

            if (scaryTarget != null)
            {
                StateMachine.SetState(new EnemyAnimatedScareState(this, scaryTarget as IWorker));
            }
        }
    }
}
