/*
 * Plays an enemy's scare attack on one worker and holds the worker still while it plays.
 * OnStateEnter puts the worker into WorkerAnimationWaitState. Tick waits one frame, plays the
 * summon sound, faces the worker and plays "attack". At 40 percent of the clip it empties the
 * worker's state, and on the next frame it scares the worker through IScare. After the clip ends,
 * the enemy returns to its main state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class EnemyAnimatedScareState : BaseState
    {
        private readonly IEnemy _enemy;
        private readonly IWorker _worker;

        public EnemyAnimatedScareState(IEnemy enemy, IWorker worker)
        {
            _enemy = enemy;
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            // The first frame is skipped so OnStateEnter's change to the worker has happened
            // before the attack starts.
            yield return null;
            GameController.Instance.GetSoundManager().PlayOneShotSound(_enemy.Config.SummonSound);
            _enemy.CharacterController.SetDirection(_worker.CharacterController.transform.position, false);
            _enemy.CharacterController.PlayAnimation("attack");

            yield return null;

            while (_enemy.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.4f)
            {
                yield return null;
            }

            // The worker's state is emptied one frame before ScareMe, so ScareMe sets the worker's
            // reaction from an idle state.
            _worker.StateMachine.SetState(new EmptyState());
            yield return null;
            
            (_worker as IScare)?.ScareMe();

            yield return null;
            // Stops waiting if the animator leaves the attack clip, not only when the clip ends.
            while (_enemy.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f &&
                   _enemy.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).IsName("attack"))
            {
                yield return null;
            }

            _enemy.GoToMainState();
        }

        public override void OnStateExit()
        {
            // Only a worker still in the wait state or the empty state is put back to default; a
            // worker whose state was changed by the scare keeps that state.
            if (_worker.StateMachine.CurrentState.GetType() == typeof(WorkerAnimationWaitState) ||
                _worker.StateMachine.CurrentState.GetType() == typeof(EmptyState))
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
