/*
 * Plays a goblin's kick on a worker and hands the worker over to be captured. OnStateEnter puts
 * the worker into WorkerAnimationWaitState. Tick plays the summon sound, faces the worker and
 * plays "kick". At 40 percent of the clip it puts the worker into CapturedByGoblinState, bound for
 * the goblin's base. When the clip ends, the goblin returns to its main state.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class GoblinKickState : BaseState
    {
        private Goblin _goblin;
        private IWorker _worker;

        public GoblinKickState(Goblin goblin, IWorker worker)
        {
            _goblin = goblin;
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            GameController.Instance.GetSoundManager().PlayOneShotSound(_goblin.Config.SummonSound);

            _goblin.CharacterController.SetDirection(_worker.transform.position, false);
            _goblin.CharacterController.Animator.Play("kick");

            while (_goblin.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.4f)
            {
                yield return null;
            }

            _worker.StateMachine.SetState(new CapturedByGoblinState(_worker, _goblin.GoblinBase));
            while (_goblin.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }

            _goblin.GoToMainState();
        }

        public override void OnStateExit()
        {
            // A worker still waiting here never reached the capture step, so it is put back to
            // default; a captured worker is left as it is.
            if (_worker.StateMachine.CurrentState.GetType() == typeof(WorkerAnimationWaitState))
            {
                _worker.ToDefaultState();
            }
        }

        public override void OnStateEnter()
        {
            _worker.StateMachine.SetState(new WorkerAnimationWaitState(_worker));
        }
    }
}
