/*
 * Brings a newly spawned enemy into play. On entering, it is added to the active enemies and its
 * summon sound is played. If the animator has an "awake" state, Tick raises the spawn-started
 * event, plays the clip to its end, and raises the spawn-finished event. Then it moves to the
 * enemy's main state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class EnemySpawnState : BaseState
    {
        private readonly IEnemy _enemy;
        private static readonly int SpawnAction = Animator.StringToHash("awake");

        public EnemySpawnState(IEnemy enemy)
        {
            _enemy = enemy;
        }

        public override IEnumerator Tick()
        {
            // Without an "awake" state, neither spawn event is raised and the enemy goes straight
            // to its main state.
            if (_enemy.CharacterController.Animator.HasState(0, SpawnAction))
            {
                _enemy.Config.OnSpawnAnimationStarted.Invoke();
                _enemy.CharacterController.Animator.Play(SpawnAction);
                // Waiting one frame lets the "awake" clip start before its normalized time is
                // read.
                yield return null;
                while (_enemy.CharacterController.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                {
                    yield return null;
                }

                _enemy.Config.OnSpawnAnimationFinished.Invoke();
            }

            _enemy.GoToMainState();
        }

        public override void OnStateEnter()
        {
            CLevelController.Instance.GetUnitController().AddActiveEnemy(_enemy);
            GameController.Instance.GetSoundManager().PlayOneShotSound(_enemy.Config.SummonSound);
        }
    }
}
