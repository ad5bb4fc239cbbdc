/*
 * The spirit turns a worker to stone. On entry, the worker is frozen in WorkerAnimationWaitState.
 * Tick faces the worker and plays the spirit's "attack" to the end, then puts the worker into
 * WorkerStonedState with the spirit's AbilityPrefabType and sends the spirit back to its main
 * state.
 */
using System.Collections;

namespace game {
    public class PutWorkerIntoStoneState : BaseState {
        private readonly Spirit _spirit;
        private readonly IWorker _worker;

        public PutWorkerIntoStoneState(Spirit spirit, IWorker worker) {
            _spirit = spirit;
            _worker = worker;
        }

        public override IEnumerator Tick() {
            _spirit.CharacterController.SetDirection(_worker.transform.position, false);
            _spirit.CharacterController.Animator.Play("attack");

            // One frame lets the Animator enter "attack" before its normalized time is read.
            yield return null;

            var normalizedTime = _spirit.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            while (normalizedTime < 1f) {
                yield return null;
                normalizedTime = _spirit.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }

            // The worker is stoned before the spirit leaves this state, so the check in
            // OnStateExit sees WorkerStonedState and leaves the worker alone.
            _worker.StateMachine.SetState(new WorkerStonedState(_worker, _spirit.AbilityPrefabType));
            _spirit.GoToMainState();
        }

        public override void OnStateExit() {
            // If the spirit leaves before the attack completes, the worker is still in the waiting
            // state and is returned to its default state.
            if (_worker.StateMachine.CurrentState.GetType() == typeof(WorkerAnimationWaitState)) {
                _worker.ToDefaultState();
            }
        }

        public override void OnStateEnter() {
            _worker.StateMachine.SetState(new WorkerAnimationWaitState(_worker));
        }
    }
}
