/*
 * The golden sheep walks a fixed route, one leg at a time, driven by its own interactable's
 * progress. On Start, each Graph point is turned from local to world space and snapped to the
 * nearest road waypoint. Each new current state then sends the sheep to the next waypoint in
 * order, and finishing all states moves it to GoldenSheepFinalState.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game {
    public class GoldenSheep : CharacterController {
        /// <summary>
        /// These are filled once in Start, in the Graph's point order. If the object has no Graph
        /// component, the list stays empty.
        /// </summary>
        public readonly List<Point> MoveWaypoints = new List<Point>();

        [HideInInspector]
        public InteractableObject InteractableObject;

        /// <summary>
        /// This is the index of the next waypoint to walk to. It only ever goes up.
        /// </summary>
        private int _currentWaypointIndex;

        private void Start() {
            GetComponent<Graph>()?.Points.ForEach(p => { MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point))); });

            InteractableObject = GetComponent<InteractableObject>();
            // The overload that takes a StateInfo is the one that matches this event's listener
            // signature. The parameterless one holds the logic.
            InteractableObject.StatesApi.OnNewCurrentState.AddListener(OnStateCompleted);
            InteractableObject.StatesApi.OnAllStatesFinished.AddListener(() => { StateMachine.SetState(new GoldenSheepFinalState(this)); });

            StateMachine.SetState(new StandIdleState(this));
        }

        private void OnStateCompleted() {
            // Once every waypoint has been used, further state changes are ignored. For example,
            // with 3 waypoints, the fourth change does nothing.
            if (_currentWaypointIndex < MoveWaypoints.Count) {
                StateMachine.SetState(new GoldenSheepMoveState(this, MoveWaypoints[_currentWaypointIndex]));
                _currentWaypointIndex++;
            }
        }
        
        private void OnStateCompleted(StateInfo arg0) {
            OnStateCompleted();
        }
    }
}
