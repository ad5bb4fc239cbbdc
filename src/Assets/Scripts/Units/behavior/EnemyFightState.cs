/*
 * Stops an enemy, turns it toward its opponent, and plays its attack animation once, when the
 * state is entered.
 */
using UnityEngine;

namespace game
{
    public class EnemyFightState : BaseState
    {
        /// <summary>
        /// The hash is computed once for all instances, so Play does not look up the name on each
        /// fight.
        /// </summary>
        private static readonly int AttackAction = Animator.StringToHash("attack");
        private readonly IEnemy _enemy;
        private readonly CharacterController _characterController;

        public EnemyFightState(IEnemy enemy, CharacterController characterController)
        {
            _enemy = enemy;
            _characterController = characterController;
        }

        public override void OnStateEnter()
        {
            _enemy.CharacterController.StopMoving();
            _enemy.CharacterController.SetDirection(_characterController.transform.position, false);
            _enemy.CharacterController.Animator.Play(AttackAction);
        }
    }
}
