/*
 * Moves a golden sheep after a bleat. With a target point, the sheep walks there, stops, faces
 * forward and goes idle. With no target, it walks to the door point and becomes invisible. While
 * the state is active, interaction is disabled and DangerWeight is 0; both are restored when the
 * state exits.
 */
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public class GoldenSheepMoveState : BaseState
    {
        private readonly GoldenSheep _sheep;
        private readonly Point _targetPoint;

        public GoldenSheepMoveState(GoldenSheep sheep, Point targetPoint)
        {
            _sheep = sheep;
            _targetPoint = targetPoint;
        }

        public override IEnumerator Tick()
        {
            _sheep.Animator.Play("bleat");
            // Waits a frame so the animator reports the bleat clip before its normalizedTime is
            // polled.
            yield return null;
            while (_sheep.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }
            
            if (_targetPoint != null)
            {
                yield return _sheep.MoveToPoint(_targetPoint, true, null);
                // Single-frame waits separate the arrival, the stop, the rotation and the state
                // change.
                yield return null;
                _sheep.StopMoving();
                yield return null;
                _sheep.RotateFace();
                yield return null;
                _sheep.StateMachine.SetState(new StandIdleState(_sheep));
                yield break;
            }
            
            // A null target means leaving: the state stays active after the sheep is hidden, so
            // the exit restore below runs only when some other state replaces this one.
            yield return _sheep.MoveToPoint(CLevelController.Instance.GetUnitController().DoorPoint, true, null);
            _sheep.IsVisible = false;
        }

        public override void OnStateExit()
        {
            // Undoes OnStateEnter.
            _sheep.InteractableObject.DangerWeight = 1;
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = false;
        }

        public override void OnStateEnter()
        {
            _sheep.InteractableObject.DangerWeight = 0;
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = true;
        }
    }
}
