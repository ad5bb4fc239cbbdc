/*
 * GoblinThief uses GoblinThiefWaitState as its main behavior and scares workers in its threat zone
 * each frame, except while waiting, detained or panicking. A worker that reaches it switches it to
 * GoblinDetainedState rather than starting a fight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Interactable;

namespace game
{
    public class GoblinThief : CEnemy
    {
        public bool FirstDelayPassed { get; set; }
        public float DetentionTime = 10f;

        public List<InteractableObject> Targets;

        public float CycleCooldown;
        public float InitialDelay;

        public Point StartPoint;
        
        protected override void Init()
        {
            // Snapped before base.Init starts the spawn state, so StartPoint records where the
            // goblin was placed, not where it moves later.
            StartPoint = CWaypoints.Instance.GetNearPoint(transform.position);
            
            base.Init();
        }

        protected override void Update()
        {
            Type currentStateType = StateMachine.CurrentState.GetType();
            
            if(currentStateType == typeof(GoblinThiefWaitState) ||
                currentStateType == typeof(GoblinDetainedState) || 
                currentStateType == typeof(GoblinThiefPanicState))
            {
                return;
            }

            ScareWorkers();
        }

        public override void GoToMainState()
        {
            StateMachine.SetState(new GoblinThiefWaitState(this));
        }

        public override void OnWorkerArrived(IWorker hero)
        {
            CheckMarker.SetActive(false);
            StateMachine.SetState(new GoblinDetainedState(this, hero));
        }
    }
}
