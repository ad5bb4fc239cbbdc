/*
 * Goblin patrols, kicks the first scarable worker its vision zone finds, and scares workers in its
 * threat zone each frame while patrolling. A worker that reaches it puts it into
 * GoblinDetainedState instead of a fight.
 */
using System;
using UnityEngine;

namespace game
{
    public class Goblin : CEnemy
    {
        public float DetentionTime = 10f;
        
        [NonSerialized]
        public GoblinBase GoblinBase;
        
        protected override void Init()
        {
            // GoblinBase is looked up once, before base.Init starts the spawn state.
            GoblinBase = FindObjectOfType<GoblinBase>();
            base.Init();
        }

        protected override void Update()
        {
            // Skipping every non-patrol state also skips the base Update checks.
            if (StateMachine.CurrentState.GetType() != typeof(EnemyPatrolState))
            {
                return;
            }

            var scaryTarget = GetVisibleWorkersWithInterface<IScare>().Find(w => (w as IScare).CanBeScared);

            if (scaryTarget != null)
            {
                StateMachine.SetState(new GoblinKickState(this, scaryTarget));
            }
            
            ScareWorkers();
        }

        /// <summary>
        /// A detained goblin cannot be targeted again.
        /// </summary>
        public override bool CanBeTarget()
        {
            return base.CanBeTarget() && StateMachine.CurrentState.GetType() != typeof(GoblinDetainedState);
        }

        public override void OnWorkerArrived(IWorker hero)
        {
            CheckMarker.SetActive(false);
            StateMachine.SetState(new GoblinDetainedState(this, hero));
        }
    }
}
