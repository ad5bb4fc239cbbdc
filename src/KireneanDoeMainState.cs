/*
 * Drives one visit of the Kirenean doe to a field. The doe spawns, walks to a waiting road point
 * and waits until the road to its target field is free of danger. It then walks to the field,
 * faces it, locks the field's interaction and plays its eating animation. The point config is
 * chosen by CurrentPointIndex when the state is constructed. If the state exits after the field
 * was locked, the field is unlocked and set to "blocked".
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class KireneanDoeMainState : BaseState
    {
        private readonly KireneanDoe _doe;
        private readonly KireneanDoePointConfig _config;
        private CWaypoints _waypoints;

        public KireneanDoeMainState(KireneanDoe doe)
        {
            _doe = doe;
            // CurrentPointIndex must be a valid index into PointsConfig; KireneanDoeMoveBackState
            // advances it before creating a new instance.
            _config = _doe.PointsConfig[_doe.CurrentPointIndex];
            _waypoints = CWaypoints.Instance;
        }

        public override IEnumerator Tick()
        {
            _doe.SetCurrentPosition(_config.TargetSpawnPosition.position);
            // Waits one frame after the teleport before pathing from the new position.
            yield return null;

            Point nearTarget = _waypoints.GetNearPoint(_config.TargetWaitPosition.position);

            yield return _doe.MoveToPoint(nearTarget, true, null);
            
            // Stops and faces forward only if danger is present on arrival; a clear road skips
            // both this and the wait loop.
            if (_waypoints.GetRoadDangerousPoint(_doe.CurrentRoadPoint, _config.TargetField.RoadPoint, false) != null)
            {
                _doe.StopMoving();
                _doe.RotateFace();
            }

            // Rechecks the road once per second until no dangerous point lies between the doe and
            // the field.
            while (_waypoints.GetRoadDangerousPoint(_doe.CurrentRoadPoint, _config.TargetField.RoadPoint, false) != null)
            {
                yield return new WaitForSeconds(1f);
            }
            
            yield return null;
            yield return _doe.MoveToPoint(_config.TargetField.RoadPoint, true, null);

            _doe.SetDirection(_config.TargetField.transform.position, false);
            _config.TargetField.CancelInteraction();
            _config.TargetField.MouseEvents.IsInteractionDisabled = true;
            // InteractionLock doubles as a marker that the doe reached the field, which
            // OnStateExit relies on.
            _config.TargetField.MouseEvents.InteractionLock = true;
            
            _doe.Animator.Play("eat");
        }

        public override void OnStateExit()
        {
            // If the state exits before the field was locked, the field is left untouched.
            if (_config.TargetField.MouseEvents.InteractionLock)
            {
                _config.TargetField.MouseEvents.InteractionLock = false;
                _config.TargetField.MouseEvents.IsInteractionDisabled = false;
                _config.TargetField.StatesApi.SetStateByName("blocked");
            }
        }
    }
}
