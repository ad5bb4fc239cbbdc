/*
 * Walks a camel along its MoveWaypoints one leg at a time and checks the road ahead for danger
 * before each leg. If danger is found, the camel diverts to the nearest rest waypoint and parks in
 * an EmptyState. If every leg is completed, escort award progress is added and the camel is
 * disabled. CurrentWaypointIndex lives on the CamelRoad, so a later run of this state resumes from
 * the last waypoint reached.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class CamelMoveState : BaseState
    {
        private readonly CamelRoad _camelRoad;
        private CWaypoints _road;

        public CamelMoveState(CamelRoad camelRoad)
        {
            _camelRoad = camelRoad;
            _road = CWaypoints.Instance;
        }

        public override IEnumerator Tick()
        {
            // CurrentWaypointIndex marks the last waypoint reached, so the loop runs while a next
            // one exists; with 4 waypoints and index 0, legs 1, 2 and 3 are walked.
            while (_camelRoad.CurrentWaypointIndex < _camelRoad.MoveWaypoints.Count - 1)
            {
                Point target = _camelRoad.MoveWaypoints[_camelRoad.CurrentWaypointIndex + 1];
                // Waypoints are snapped to the nearest road point, because the danger check and
                // MoveToPoint work on road points.
                Point nearTarget = _road.GetNearPoint(target.Position);
                Point dangerousPoint = _road.GetRoadDangerousPoint(_camelRoad.CurrentRoadPoint, nearTarget, false);

                if (dangerousPoint != null)
                {
                    // Picks the rest waypoint closest to the current road point; with no rest
                    // waypoints, FirstOrDefault yields Vector3.zero, which the check below
                    // handles.
                    Vector3 safePoint = _camelRoad.RestWaypoints
                        .OrderBy(p => Vector3.Distance(p, _camelRoad.CurrentRoadPoint.Position))
                        .FirstOrDefault();
                    // Dangerous objects are highlighted whether or not a safe point is available.
                    foreach (var obj in dangerousPoint.Objects)
                    {
                        obj.MainImage.HighlightRed();
                    }
                    // No rest waypoint: the camel stops where it is.
                    if (safePoint == Vector3.zero)
                    {
                        _camelRoad.StopMoving();
                        _camelRoad.RotateFace();
                        _camelRoad.StateMachine.SetState(new EmptyState());
                        yield break;
                    }
                    
                    yield return _camelRoad.MoveStraightToPoint(safePoint, false);
                    _camelRoad.StopMoving();
                    _camelRoad.RotateFace();
                    _camelRoad.StateMachine.SetState(new EmptyState());
                    yield break;
                }

                // The index is advanced before the move, so the flag is false only for the final
                // waypoint.
                _camelRoad.CurrentWaypointIndex++;
                yield return _camelRoad.MoveToPoint(nearTarget, _camelRoad.CurrentWaypointIndex != _camelRoad.MoveWaypoints.Count - 1, null);
            }

            // Only reached when the loop ends without finding danger.
            GameController.Instance.GetAwardsController().AddAwardCollectableProgress(AwardCollectableType.ESCORT_X_CARAVANS, 1);
            _camelRoad.StateMachine.SetState(new InvisibleDisabledState(_camelRoad));
        }

        /// <summary>
        /// Speed is set on entry; CamelScaredState raises it to 4 and resets it when it exits.
        /// </summary>
        public override void OnStateEnter()
        {
            _camelRoad.Speed = 1f;
        }
    }
}
