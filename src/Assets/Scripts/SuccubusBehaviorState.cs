/*
 * While the succubus is in this state, two loops run side by side. Tick wanders between random
 * free road points until the succubus has charmed at least one worker. It then walks back to its
 * spawn, sends every charmed worker to AwakeAnimationState and dies. CharmCoroutine, started on
 * entry, checks every frame for the first visible scareable worker and switches to
 * SuccubusCastCharm when one turns up.
 */
using System.Collections;
using System.Linq;
using Interactable;
using UnityEngine;

namespace game {
    public class SuccubusBehaviorState : BaseState {
        private readonly Succubus _succubus;

        private InteractableObject _target;
        private int _patrolIndex;
        private Coroutine _charmCoroutine;

        public SuccubusBehaviorState(Succubus succubus) {
            _succubus = succubus;
        }

        public override IEnumerator Tick() {
            // CharmedWorkers belongs to the succubus, not to this state, so charms from earlier
            // cast states count here.
            while (_succubus.CharmedWorkers.Count == 0) {
                var point = CWaypoints.Instance.GetRandomFreePoint(_succubus.CharacterController.CurrentRoadPoint, true);
                yield return _succubus.CharacterController.MoveToPoint(point, true);
            }

            // It heads home only when the charm count is no longer zero, and it walks to the
            // spawn's road point.
            yield return _succubus.CharacterController.MoveToPoint(_succubus.SpawnPoint.RoadPoint, true);

            // Each charmed worker is woken before the succubus dies, so no worker stays charmed.
            _succubus.CharmedWorkers.ForEach(w => w.StateMachine.SetState(new AwakeAnimationState(w)));
            _succubus.StateMachine.SetState(new EnemyDieState(_succubus));
        }

        public override void OnStateEnter() {
            // The coroutine runs on the succubus MonoBehaviour, so it needs to be stopped on exit.
            // Otherwise it would keep running after the state changes.
            _charmCoroutine = _succubus.StartCoroutine(CharmCoroutine());
        }

        public override void OnStateExit() {
            if (_charmCoroutine != null) {
                _succubus.StopCoroutine(_charmCoroutine);
            }
        }

        private IEnumerator CharmCoroutine() {
            while (true) {
                // Only the first visible worker is considered. If it cannot be scared, the loop
                // waits a frame and does not try the others.
                var target = _succubus.GetVisibleWorkersWithInterface<IScare>().FirstOrDefault();

                if (target is IScare scareTarget && scareTarget.CanBeScared) {
                    _succubus.StateMachine.SetState(new SuccubusCastCharm(_succubus, target));
                    yield break;
                }

                yield return null;
            }
        }
    }
}
