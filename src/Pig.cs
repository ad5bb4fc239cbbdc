/*
 * Sets up a pig NPC that patrols road points built from its Graph component. Its patrol is paused
 * while a worker interaction is handled and restarted when the interaction is cancelled.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    public class Pig : CharacterController
    {
        public NpcMoveSettings MoveSettings;
        public bool IsEnchantedWorker;
        [HideInInspector]
        public InteractableObject InteractableObject;
        private readonly List<Point> _moveWaypoints = new List<Point>();

        private void Start()
        {
            GetComponent<Graph>().Points.ForEach(p =>
                _moveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point))));
            InteractableObject = GetComponent<InteractableObject>();
            InteractableObject.HandleInteractionDelegates.Add(OnHandleInteraction);
            InteractableObject.CancelInteractionDelegates.Add(OnCancelInteraction);
            StateMachine.SetState(new NpcWaypointsMoveBehavior(this, _moveWaypoints, MoveSettings));
        }

        private void OnCancelInteraction()
        {
            // A new behavior instance restarts the patrol from the first waypoint.
            StateMachine.SetState(new NpcWaypointsMoveBehavior(this, _moveWaypoints, MoveSettings));
        }

        private void OnHandleInteraction()
        {
            // The pig stands still for as long as the interaction is being handled.
            StateMachine.SetState(new StandIdleState(this));
        }
    }
}
