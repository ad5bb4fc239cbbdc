/*
 * Flies a sphinx to a road point and leaves it standing idle, facing forward. During the flight,
 * interaction is disabled and DangerWeight is 0; both are restored when the state exits.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class SphinxFlyState : BaseState
    {
        private readonly Sphinx _sphinx;
        private readonly Point _targetPoint;

        public SphinxFlyState(Sphinx sphinx, Point targetPoint)
        {
            _sphinx = sphinx;
            _targetPoint = targetPoint;
        }

        public override IEnumerator Tick()
        {
            // Flies to the point's position rather than pathing along the road.
            yield return _sphinx.FlyToPoint(_targetPoint.Position, false);
            _sphinx.RotateFace();
            _sphinx.StateMachine.SetState(new StandIdleState(_sphinx));
        }
        
        public override void OnStateExit()
        {
            // Undoes the values set in OnStateEnter.
            _sphinx.InteractableObject.DangerWeight = 1;
            _sphinx.InteractableObject.MouseEvents.IsInteractionDisabled = false;
        }

        public override void OnStateEnter()
        {
            _sphinx.InteractableObject.DangerWeight = 0;
            _sphinx.InteractableObject.MouseEvents.IsInteractionDisabled = true;
        }

    }
}
