/*
 * Walks a captured Kirenean doe to the door point, completes the pumpkin coach award and then
 * disables the doe.
 */
using System.Collections;

namespace game
{
    public class KireneanDoeCapturedState : BaseState
    {
        private readonly KireneanDoe _doe;

        public KireneanDoeCapturedState(KireneanDoe doe)
        {
            _doe = doe;
        }

        public override IEnumerator Tick()
        {
            yield return _doe.MoveToPoint(CLevelController.Instance.GetUnitController().DoorPoint, true, null);
            // Runs only after the walk to the door finishes.
            GameController.Instance.GetAwardsController().SetAwardCompleted(AwardType.PUMPKIN_COACH);
            _doe.StateMachine.SetState(new InvisibleDisabledState(_doe));
        }
    }
}
