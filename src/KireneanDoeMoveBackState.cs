/*
 * Sends the Kirenean doe back to the road point nearest its spawn position, then starts a
 * KireneanDoeMainState for the next point config. The doe's own interaction is disabled and locked
 * during the walk and released when the state exits.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class KireneanDoeMoveBackState : BaseState
    {
        private readonly KireneanDoe _doe;
        private readonly KireneanDoePointConfig _config;

        public KireneanDoeMoveBackState(KireneanDoe doe)
        {
            _doe = doe;
            // Uses the config of the visit that is ending; CurrentPointIndex is advanced only
            // after the walk.
            _config = _doe.PointsConfig[_doe.CurrentPointIndex];
        }

        public override IEnumerator Tick()
        {
            yield return _doe.MoveToPoint(CWaypoints.Instance.GetNearPoint(_config.TargetSpawnPosition.position), true, null);

            // The new KireneanDoeMainState reads PointsConfig at this incremented index in its
            // constructor.
            _doe.CurrentPointIndex++;
            _doe.StateMachine.SetState(new KireneanDoeMainState(_doe));
        }

        public override void OnStateEnter()
        {
            _doe.InteractableObject.MouseEvents.IsInteractionDisabled = true;
            _doe.InteractableObject.MouseEvents.InteractionLock = true;
        }

        public override void OnStateExit()
        {
            _doe.InteractableObject.MouseEvents.InteractionLock = false;
            _doe.InteractableObject.MouseEvents.IsInteractionDisabled = false;
        }
    }
}
