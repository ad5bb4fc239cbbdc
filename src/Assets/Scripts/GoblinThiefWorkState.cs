/*
 * Carries out one theft by the goblin thief. On entry, it checks that the target is still in a
 * workable, non-time state and locks the player's clicks on that target. Tick faces the target and
 * plays the worker animation. It fills the target's transition progress over WorkTime seconds,
 * puts on the bag, gives the clicks back, carries the loot to StartPoint and goes back to waiting.
 * On exit, the bag flag and the click lock are always cleared.
 */
using Interactable;
using UnityEngine;

namespace game {
    public class GoblinThiefWorkState : BaseState {
        private readonly GoblinThief _goblin;
        private readonly InteractableObject _target;

        public GoblinThiefWorkState(GoblinThief goblin, InteractableObject target) {
            _goblin = goblin;
            _target = target;
        }

        public override System.Collections.IEnumerator Tick() {
            // Each setup step is followed by one frame, so that stopping and turning take effect
            // before the animation starts.
            _goblin.CharacterController.StopMoving();
            yield return null;

            _goblin.CharacterController.SetDirection(_target.transform.position, true);
            yield return null;

            _goblin.CharacterController.Animator.Play(_target.CurrentStateData.GetAnimationByWorkerType(E_PEOPLE_TYPE.E_WORKER));

            var transition = _target.CurrentStateData.Transition;

            // Any partial progress on the transition is thrown away, so each theft starts again
            // from zero.
            if (transition.Progress > 0) {
                transition.ResetProgress();
            }

            var workTime = _target.CurrentStateData.WorkTime;

            do {
                // Progress is measured in seconds: with WorkTime 4 at 60 fps, each frame adds
                // about 0.0042, so the transition finishes after about 240 frames.
                transition.AddNormalizedProgress(Time.deltaTime / workTime);
                yield return null;
            } while (!transition.Finished);

            _goblin.CharacterController.Animator.SetBool("IsBag", true);

            // The state is checked again here because it may have changed while the work went on.
            // Clicks come back only if it is still non-time.
            if (_target.CurrentStateData != null && !_target.CurrentStateData.IsTimeState()) {
                _target.MouseEvents.IsInteractionDisabled = false;
            }

            yield return _goblin.CharacterController.MoveToPoint(_goblin.StartPoint, true);

            _goblin.StateMachine.SetState(new GoblinThiefWaitState(_goblin));
        }

        public override void OnStateEnter() {
            // If the target has become unusable in the meantime, the goblin is sent home and the
            // click lock is never set.
            if (_target.CurrentStateData == null || _target.CurrentStateData.IsTimeState()) {
                _goblin.StateMachine.SetState(new GoblinThiefMoveToBase(_goblin));
                return;
            }

            _target.MouseEvents.IsInteractionDisabled = true;
        }

        public override void OnStateExit() {
            // This runs on every exit, including an interrupted theft, so the goblin never keeps
            // the bag pose and the target is unlocked.
            _goblin.CharacterController.Animator.SetBool("IsBag", false);
            if (_target.CurrentStateData != null && !_target.CurrentStateData.IsTimeState()) {
                _target.MouseEvents.IsInteractionDisabled = false;
            }
        }
    }
}
