/*
 * Makes the goblin thief wait between raids and then choose a target. The first time on each
 * goblin, it waits an extra InitialDelay. Every time, it then waits CycleCooldown and checks once
 * per second for a target that is in a non-time state. When it finds one, it hands off to
 * GoblinThiefMoveToTarget.
 */
using Interactable;
using UnityEngine;

namespace game {
    public class GoblinThiefWaitState : BaseState {
        private readonly GoblinThief _goblin;

        public GoblinThiefWaitState(GoblinThief goblin) {
            _goblin = goblin;
        }

        public override System.Collections.IEnumerator Tick() {
            // FirstDelayPassed lives on the goblin, not on this state, so the initial delay
            // happens once even though a new wait state is made after each raid.
            if (!_goblin.FirstDelayPassed) {
                _goblin.FirstDelayPassed = true;
                yield return new WaitForSeconds(_goblin.InitialDelay);
            }

            yield return new WaitForSeconds(_goblin.CycleCooldown);

            while (true) {
                // Find returns the first target in list order whose current state exists and is
                // not a time state. If there is none, it returns null.
                var target = _goblin.Targets.Find(t => t.CurrentStateData != null && !t.CurrentStateData.IsTimeState());

                if (target != null) {
                    _goblin.StateMachine.SetState(new GoblinThiefMoveToTarget(_goblin, target));
                    yield break;
                }

                yield return new WaitForSeconds(1f);
            }
        }

        public override void OnStateEnter() {
            // If a worker was sent to deal with the goblin, that interaction is cancelled when the
            // goblin goes back to waiting.
            if (_goblin.IsWorkTarget) {
                _goblin.CancelInteraction();
            }
        }
    }
}
