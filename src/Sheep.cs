/*
 * Sets up a sheep NPC that patrols until a worker leads it into a free paddock. Start builds the
 * patrol waypoints and registers interaction callbacks with the InteractableObject.
 * SheepInteractionAllowed and OnWorkerArrived keep workers from taking a sheep when no paddock is
 * free. SetState lets paddock code switch the sheep by name between walking to a paddock and
 * patrolling.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    public class Sheep : CharacterController
    {
        public NpcMoveSettings MoveSettings;

        public readonly List<Point> MoveWaypoints = new List<Point>();

        [HideInInspector]
        public InteractableObject InteractableObject;

        [HideInInspector]
        public SheepsController SheepsController;

        /// <summary>
        /// Only two names are handled; any other name leaves the current state unchanged.
        /// </summary>
        public void SetState(string stateName)
        {
            if (stateName == "SheepMoveToPaddockState")
            {
                // Looks up the paddock for this sheep each time the move is requested.
                var paddock = SheepsController.GetFreePaddock(this);
                StateMachine.SetState(new SheepMoveToPaddockState(this, paddock));
                return;
            }

            if (stateName == "SheepMoveBehavior")
            {
                // Ensures the interactable is in its "paddock" state before the sheep returns to
                // patrol.
                if (InteractableObject.StatesApi.CurrentStateData.StateName != "paddock")
                {
                    InteractableObject.StatesApi.SetStateByName("paddock");  
                }
                StateMachine.SetState(new NpcWaypointsMoveBehavior(this, MoveWaypoints, MoveSettings));
                return;
            }
        }

        private void Start()
        {
            SheepsController = GetComponentInParent<SheepsController>();
            GetComponent<Graph>().Points.ForEach(p =>
                MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point))));
            InteractableObject = GetComponent<InteractableObject>();
            InteractableObject.HandleInteractionDelegates.Add(OnHandleInteraction);
            InteractableObject.CancelInteractionDelegates.Add(OnCancelInteraction);
            InteractableObject.InteractionAllowedChecks.Add(SheepInteractionAllowed);
            InteractableObject.WorkerArrivedDelegates.Add(OnWorkerArrived);
            
            StateMachine.SetState(new NpcWaypointsMoveBehavior(this, MoveWaypoints, MoveSettings));
        }

        /// <summary>
        /// When true, a sheep inside a paddock can be interacted with, so it can be taken back out.
        /// </summary>
        public bool CanFreePaddock;
        
        private bool SheepInteractionAllowed()
        {
            // Inside a paddock, only CanFreePaddock decides.
            if (StateMachine.CurrentState.GetType() == typeof(SheepPaddockState))
            {
                return CanFreePaddock;
            }
            
            var freePaddock = SheepsController.GetFreePaddock(this);
            var result = freePaddock != null && 
                         (StateMachine.CurrentState.GetType() == typeof(SheepPaddockState) ||
                          StateMachine.CurrentState.GetType() == typeof(NpcWaypointsMoveBehavior));

            // Highlights the paddocks when none is free, and interaction is refused.
            if (freePaddock == null)
            {
                SheepsController.HighlightPaddocks();
            }
            
            return result;
        }

        private void OnCancelInteraction()
        {
            StateMachine.SetState(new NpcWaypointsMoveBehavior(this, MoveWaypoints, MoveSettings));
        }

        private void OnWorkerArrived(IWorker worker)
        {
            // A paddock may have been taken while the worker walked over, so availability is
            // checked again on arrival.
            if (SheepsController.GetFreePaddock(this) == null)
            {
                InteractableObject.CancelInteraction();
            }
        }

        private void OnHandleInteraction()
        {
            StateMachine.SetState(new StandIdleState(this));
        }
    }
}
