/*
 * Sends a beaten enemy back to its spawn at speed 4, then returns it to the spawn point's pool.
 * OnDefeated is raised only once the enemy arrives, and OnStateExit puts the normal speed back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class EnemyMoveBackState : BaseState
    {
        private readonly IEnemy _enemy;

        public EnemyMoveBackState(IEnemy enemy)
        {
            _enemy = enemy;
        }

        public override IEnumerator Tick()
        {
            yield return _enemy.CharacterController.MoveToPoint(_enemy.SpawnPoint.RoadPoint, false);
            // Raised before the enemy goes back into the pool.
            _enemy.OnDefeated.Invoke(_enemy);
            _enemy.SpawnPoint.PutEnemyBackToPool(_enemy);
        }

        public override void OnStateEnter()
        {
            _enemy.CharacterController.Speed = 4f;
        }

        public override void OnStateExit()
        {
            _enemy.CharacterController.ResetSpeed();
        }
    }
}
