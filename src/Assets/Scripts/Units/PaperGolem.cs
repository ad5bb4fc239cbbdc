/*
 * Sends a paper golem along the points of its Graph component. At Start, each graph point is
 * turned from local into world space and snapped to the nearest road waypoint. The golem then
 * moves to the last of these snapped points. A graph with no points leaves it in EmptyState.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class PaperGolem : CharacterController
    {
        public readonly List<Point> MoveWaypoints = new List<Point>();

        private void Start()
        {
            var graph = GetComponent<Graph>();
            if (graph.Points.Count > 0)
            {
                graph?.Points.ForEach(p =>
                {
                    // TransformPoint turns the graph's local offset into a world position before
                    // it is snapped to the road.
                    MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point)));
                });
                StateMachine.SetState(new MoveToPointState(this, MoveWaypoints.Last(), 0, false));
            }
            else
            {
                StateMachine.SetState(new EmptyState());
            }

            // The start rotation is set after the state is chosen, in both branches.
            StartRotation = Quaternion.Euler(0, -90f, 35.7f);
        }
    }
}
