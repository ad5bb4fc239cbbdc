/*
 * Sends a golden sheep away for good. It plays a bleat, waits for the clip to end, walks to the
 * unit controller's door point and is then disabled. On entry, interaction is turned off and
 * DangerWeight is set to 0.
 */
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public class GoldenSheepFinalState : BaseState
    {
        private readonly GoldenSheep _sheep;
        private readonly Point _targetPoint;

        public GoldenSheepFinalState(GoldenSheep sheep)
        {
            _sheep = sheep;
        }

        public override IEnumerator Tick()
        {
            _sheep.Animator.Play("bleat");
            // One frame passes after Play so the state info reflects the bleat clip.
            yield return null;
            while (_sheep.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }

            yield return _sheep.MoveToPoint(CLevelController.Instance.GetUnitController().DoorPoint, true, null);
            _sheep.StateMachine.SetState(new InvisibleDisabledState(_sheep));
        }

        public override void OnStateEnter()
        {
            // This state has no OnStateExit, so these values are not restored here.
            _sheep.InteractableObject.DangerWeight = 0;
            _sheep.InteractableObject.MouseEvents.IsInteractionDisabled = true;
        }
    }
}
