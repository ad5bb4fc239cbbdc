/*
 * Makes a scared camel run at speed 4 back to its first waypoint, then stop, face forward and sit
 * in an EmptyState. On entry the state cancels the camel's interaction and resets its waypoint
 * index to 0, so a later CamelMoveState starts again from the first leg. On exit it restores the
 * camel's speed.
 */
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public class CamelScaredState : BaseState
    {
        private readonly CamelRoad _camelRoad;
        private List<CWaypoints> _caravanWaypoints;

        public CamelScaredState(CamelRoad camelRoad)
        {
            _camelRoad = camelRoad;
        }

        public override IEnumerator Tick()
        {
            // The first waypoint is already a road point, so no snapping is done here.
            yield return _camelRoad.MoveToPoint(_camelRoad.MoveWaypoints[0], false, null);
            _camelRoad.StopMoving();
            _camelRoad.RotateFace();
            _camelRoad.StateMachine.SetState(new EmptyState());
        }

        public override void OnStateEnter()
        {
            _camelRoad.InteractableObject.CancelInteraction();
            _camelRoad.CurrentWaypointIndex = 0;
            _camelRoad.Speed = 4f;
        }

        public override void OnStateExit()
        {
            // Undoes the speed of 4 set on entry.
            _camelRoad.ResetSpeed();
        }
    }
}
