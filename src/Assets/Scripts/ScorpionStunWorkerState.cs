/*
 * The scorpion stuns a worker. The worker is frozen in WorkerAnimationWaitState on entry while the
 * scorpion plays "attack" to the end. The worker is then emptied and, if it supports IStun,
 * stunned with the scorpion's StunPrefab. After one more frame, the scorpion goes back to its main
 * state.
 */
using System.Collections;
using Interactable;

namespace game {
    public class ScorpionStunWorkerState : BaseState {
        private readonly Scorpion _scorpion;
        private readonly IWorker _worker;

        public ScorpionStunWorkerState(Scorpion scorpion, IWorker worker) {
            _scorpion = scorpion;
            _worker = worker;
        }

        public override IEnumerator Tick() {
            _scorpion.CharacterController.SetDirection(_worker.transform.position, false);
            _scorpion.CharacterController.Animator.Play("attack");

            // One frame lets the Animator enter "attack" before its normalized time is read.
            yield return null;

            var normalizedTime = _scorpion.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            while (normalizedTime < 1f) {
                yield return null;
                normalizedTime = _scorpion.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }

            // The worker leaves the waiting state first, so the OnStateExit check will not reset
            // it to default after the stun.
            _worker.StateMachine.SetState(new EmptyState());
            // A worker without IStun is only left in EmptyState.
            if (_worker is IStun stunWorker) {
                stunWorker.StunMe(_scorpion.StunPrefab);
            }

            // The frame between the stun and the state change gives StunMe one frame to take
            // effect before the scorpion moves on.
            yield return null;

            _scorpion.GoToMainState();
        }

        public override void OnStateExit() {
            // If the attack is interrupted, the worker is still waiting and goes back to its
            // default state.
            if (_worker.StateMachine.CurrentState.GetType() == typeof(WorkerAnimationWaitState)) {
                _worker.ToDefaultState();
            }
        }

        public override void OnStateEnter() {
            _worker.StateMachine.SetState(new WorkerAnimationWaitState(_worker));
        }
    }
}
