/*
 * The succubus charms one worker. On entry, the worker turns toward the succubus, drops its
 * current interaction, freezes in WorkerAnimationWaitState and shows the IN_LOVE effect. Tick
 * plays "attack" for _castTime seconds, then sets the worker to WorkerCharmedState, records it in
 * CharmedWorkers and returns the succubus to its main state. On exit, the effect is turned off,
 * and a worker that was never charmed is woken.
 */
using System.Collections;
using UnityEngine;

namespace game {
    public class SuccubusCastCharm : BaseState {
        private readonly Succubus _succubus;
        private readonly IWorker _worker;

        private float _castTimePassed;
        private readonly float _castTime;

        public SuccubusCastCharm(Succubus succubus, IWorker worker) {
            _succubus = succubus;
            _worker = worker;

            // This is worked out once per cast. For example, a CharmCastingTime of 2 plus a bonus
            // pause of 0.5 gives 2.5 seconds.
            _castTime = _succubus.CharmCastingTime + CLevelController.Instance.BonusesController.GetSuccubusAnimationPause();
        }

        public override IEnumerator Tick() {
            _succubus.CharacterController.SetDirection(_worker.transform.position, false);
            _succubus.CharacterController.Animator.Play("attack");

            // Time is added up frame by frame from deltaTime, so the cast follows game time and
            // takes at least one frame.
            _castTimePassed = 0;
            while (_castTimePassed < _castTime) {
                _castTimePassed += Time.deltaTime;
                yield return null;
            }

            // The worker's state changes before the succubus leaves, so the check in OnStateExit
            // does not wake a worker who has just been charmed.
            _worker.StateMachine.SetState(new WorkerCharmedState(_worker, _succubus));
            _succubus.CharmedWorkers.Add(_worker);
            _succubus.GoToMainState();
        }

        public override void OnStateExit() {
            _worker.CharacterController.SetEffectByName(CharacterController.ParticleEffects.IN_LOVE, false);
            // The worker is still in the waiting state only if the cast was cut short. In that
            // case, it is sent to AwakeAnimationState.
            if (_worker.StateMachine.CurrentState.GetType() == typeof(WorkerAnimationWaitState)) {
                _worker.StateMachine.SetState(new AwakeAnimationState(_worker));
            }
        }

        public override void OnStateEnter() {
            _worker.CharacterController.SetDirection(_succubus.transform.position, false);

            // The null-conditional call skips the cancel when the worker has no current target.
            _worker.CurrentTarget?.CancelInteraction();
            _worker.StateMachine.SetState(new WorkerAnimationWaitState(_worker));
            _worker.CharacterController.SetEffectByName(CharacterController.ParticleEffects.IN_LOVE, true);
        }
    }
}
