/*
 * While the camel caravan is in this state, it hurries to its endpoint at a fixed speed of 4 and
 * then hides itself by switching to InvisibleDisabledState. On exit, it puts its usual speed back,
 * so the raised speed lasts only while it flees.
 */
using System.Collections;

namespace game {
    public class CamelCaravanRobbedState : BaseState {
        private readonly CamelCaravan _camelCaravan;

        public CamelCaravanRobbedState(CamelCaravan camelCaravan) {
            _camelCaravan = camelCaravan;
        }

        public override IEnumerator Tick() {
            yield return _camelCaravan.MoveToPoint(_camelCaravan.CaravanEndpoint);
            // The next state is set only after the move coroutine has finished, that is, once the
            // caravan reaches CaravanEndpoint.
            _camelCaravan.StateMachine.SetState(new InvisibleDisabledState(_camelCaravan));
        }

        public override void OnStateEnter() {
            _camelCaravan.Speed = 4f;
        }

        public override void OnStateExit() {
            _camelCaravan.ResetSpeed();
        }
    }
}
