/*
 * Marks an enemy as defeated and then runs its death routine to the end.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class EnemyDieState : BaseState
    {
        private IEnemy _enemy;
        private GameController _gc;

        public EnemyDieState(IEnemy enemy)
        {
            _enemy = enemy;
        }

        public override IEnumerator Tick()
        {
            // OnDefeated is raised before the death routine runs.
            _enemy.OnDefeated.Invoke(_enemy);
            yield return _enemy.DeathProcessor();
        }
    }
}
