/*
 * Walks the camel caravan at its normal speed to CaravanEndpoint and then switches it to
 * InvisibleDisabledState. Leaving the state early stops the caravan wherever it is.
 */
using System.Collections;
using UnityEngine;

namespace game {
    public class CamelCaravanState : BaseState {
        private readonly CamelCaravan _camelCaravan;

        public CamelCaravanState(CamelCaravan camelCaravan) {
            _camelCaravan = camelCaravan;
        }

        public override IEnumerator Tick() {
            yield return _camelCaravan.MoveToPoint(_camelCaravan.CaravanEndpoint);
            _camelCaravan.StateMachine.SetState(new InvisibleDisabledState(_camelCaravan));
        }

        public override void OnStateExit() {
            // This runs on any exit, including an interruption partway along, so the caravan stops
            // where it stands.
            _camelCaravan.StopMoving();
        }
    }
}
