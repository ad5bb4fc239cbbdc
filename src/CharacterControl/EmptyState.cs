/*
 * Basic character states: EmptyState does nothing, and InvisibleDisabledState hides the character
 * and disables its controller until left. MoveToPointState walks to a waypoint and then hands over
 * to InvisibleDisabledState or StandIdleState. StandIdleState stops the character and faces it
 * front. Owners test CurrentState by exact type, so subclasses of these states do not pass those
 * checks.
 */
using UnityEngine;

namespace game
{
    /// <summary>
    /// Adds nothing to BaseState and serves as a resting or paused state.
    /// </summary>
    public class EmptyState : BaseState
    {
    }

    public class InvisibleDisabledState : BaseState
    {
        private readonly CharacterController _movingCharacterController;

        public InvisibleDisabledState(CharacterController movingCharacterController)
        {
            _movingCharacterController = movingCharacterController;
        }

        public override void OnStateEnter()
        {
            _movingCharacterController.IsVisible = false;
            // Disabling the controller stops its Update. Leaving the state always turns both
            // visibility and the component back on, whatever they were before.
            _movingCharacterController.enabled = false;
        }

        public override void OnStateExit()
        {
            _movingCharacterController.IsVisible = true;
            _movingCharacterController.enabled = true;
        }
    }

    public class MoveToPointState : BaseState
    {
        private readonly CharacterController _movingCharacterController;
        private readonly Point _targetPoint;
        private readonly float _delay;
        private readonly bool _invisibleOnArrive;

        public MoveToPointState(CharacterController movingCharacterController, Point targetPoint, float delay = 0f, bool invisibleOnArrive = false)
        {
            _movingCharacterController = movingCharacterController;
            _targetPoint = targetPoint;
            _delay = delay;
            _invisibleOnArrive = invisibleOnArrive;
        }

        public override System.Collections.IEnumerator Tick()
        {
            if (_delay > 0f)
            {
                yield return new WaitForSeconds(_delay);
            }

            // MoveToPoint's default considerDanger drops the last waypoint, so the character stops
            // one waypoint before _targetPoint.
            yield return _movingCharacterController.MoveToPoint(_targetPoint);
            
            if (_invisibleOnArrive)
            {
                // Switching from inside Tick stops this state's own coroutine, which has no work
                // left by then.
                _movingCharacterController.StateMachine.SetState(new InvisibleDisabledState(_movingCharacterController));
            }
            else
            {
                _movingCharacterController.StateMachine.SetState(new StandIdleState(_movingCharacterController));
            }
        }
    }

    public class StandIdleState : BaseState
    {
        private readonly CharacterController _movingCharacterController;

        public StandIdleState(CharacterController movingCharacterController)
        {
            _movingCharacterController = movingCharacterController;
        }

        public override System.Collections.IEnumerator Tick()
        {
            // Tick ends after one frame; the character then stays put until another state is set.
            yield return null;
        }

        public override void OnStateEnter()
        {
            _movingCharacterController.StopMoving();
            _movingCharacterController.RotateFace();
        }
    }
}
