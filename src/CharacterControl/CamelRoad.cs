/*
 * Camel that waits in EmptyState, offering interaction only there, and switches to
 * CamelScaredState when an enemy is within its collider radius. Its movement waypoints come from
 * its Graph component, converted to world space and snapped to the nearest waypoint. Optional rest
 * positions come from a PointsList.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;

namespace game
{
    public class CamelRoad : CharacterController
    {
        public int CurrentWaypointIndex { get; set; }
        public readonly List<Point> MoveWaypoints = new List<Point>();
        public readonly List<Vector3> RestWaypoints = new List<Vector3>();

        CUnitController _uc;

        public InteractableObject InteractableObject { get; private set; }

        void Start()
        {
            StartRotation = Quaternion.Euler(0, -90, 35.7f);
            _uc = CLevelController.Instance.GetUnitController();

            InteractableObject = GetComponent<InteractableObject>();
            InteractableObject.InteractionAllowedChecks.Add(() =>
            {
                return StateMachine.CurrentState.GetType() == typeof(EmptyState);
            });

            MoveWaypoints.AddRange(GetComponent<Graph>().Points.Select(p =>
                Waypoints.GetNearPoint(transform.TransformPoint(p.Point))));

            PointsList pList = GetComponent<PointsList>();
            if (pList != null)
            {
                RestWaypoints.AddRange(pList.Points);
            }

            StateMachine.SetState(new EmptyState());
            // The listener is registered after the first SetState, so that first switch does not
            // toggle interaction. After that, interaction is enabled exactly when the new state is
            // EmptyState.
            StateMachine.OnStateChanged.AddListener(() =>
            {
                if (StateMachine.CurrentState.GetType() == typeof(EmptyState))
                {
                    InteractableObject.EnableInteracation();
                }
                else
                {
                    InteractableObject.DisableInteracation();
                }
            });
        }

        void Update()
        {
            // Skipping while already scared stops the scared state from being re-entered, and its
            // coroutine restarted, on every frame an enemy stays nearby.
            if (StateMachine.CurrentState.GetType() == typeof(InvisibleDisabledState) ||
                StateMachine.CurrentState.GetType() == typeof(CamelScaredState))
            {
                return;
            }

            if (_uc.GetEnemiesInAZone(transform.position, Collider.radius).Count > 0)
            {
                StateMachine.SetState(new CamelScaredState(this));
            }
        }

        public void SetCamelMoveState()
        {
            StateMachine.SetState(new CamelMoveState(this));
        }
    }
}
