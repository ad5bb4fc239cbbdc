/*
 * The living armor stays idle until MoveToPoint is called. It then walks, after a 1-second delay,
 * to the last of its waypoints, which were snapped from its Graph points to road waypoints on
 * Start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game {
    public class LivingArmor : CharacterController {
        public readonly List<Point> MoveWaypoints = new List<Point>();

        private void Start() {
            GetComponent<Graph>()?.Points.ForEach(p => {
                MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point)));
            });

            StateMachine.SetState(new EmptyState());
            // StartRotation is set after the state, and it is the same fixed Euler rotation that
            // Mover uses.
            StartRotation = Quaternion.Euler(0, -90, 35.7f);
        }

        public void MoveToPoint() {
            // With no waypoints this does nothing. Otherwise only the final waypoint is used, and
            // the earlier ones are not visited.
            if (MoveWaypoints.Count > 0) {
                StateMachine.SetState(new MoveToPointState(this, MoveWaypoints.Last(), 1f, false));
            }
        }
    }
}
