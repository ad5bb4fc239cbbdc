/*
 * Makes the fed Pegasus chase an enemy at run speed and then attack it. It deals weapon damage
 * once per AttackCooldown until the enemy is defeated, which returns the Pegasus to patrol. The
 * FightingWeapon is read from the Pegasus when the state is constructed.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class PegasusFightState : BaseState
    {
        private readonly Pegasus _pegasus;
        private readonly IEnemy _enemy;
        private readonly FightingWeapon _weapon;

        private float _timePassed;

        public PegasusFightState(Pegasus pegasus, IEnemy enemy)
        {
            _pegasus = pegasus;
            _enemy = enemy;
            _weapon = _pegasus.GetComponent<FightingWeapon>();
        }

        public override IEnumerator Tick()
        {
            // The sound is played only if the Pegasus has an AudioSource.
            _pegasus.GetComponent<AudioSource>()?.Play();
            _pegasus.Speed = _pegasus.RunSpeed;
            yield return _pegasus.FollowTarget(_enemy.CharacterController, null);
            _pegasus.StopMoving();
            _pegasus.SetDirection(_enemy.CharacterController.transform.position, false);
            _pegasus.Animator.Play("attack");
            // Damage begins only after FollowTarget completes.
            _enemy.FightWith(_pegasus);

            // This loop never ends by itself; it stops when OnEnemyDefeated replaces the state.
            while (true)
            {
                _timePassed+= Time.deltaTime;
                // Frame time accumulates until the cooldown is reached; with a cooldown of 1.5 s
                // at 60 fps, a hit lands about every 90 frames, and the leftover time is dropped
                // when the timer resets to 0.
                if (_timePassed >= _weapon.AttackCooldown)
                {
                    _enemy.DealDamage(_weapon.GetDamage());
                    _timePassed = 0;
                }
                yield return null;
            }
        }

        public override void OnStateEnter()
        {
            // The defeat listener is added on entry and removed on exit, so a defeat after leaving
            // this state does not restart the patrol.
            _enemy.OnDefeated.AddListener(OnEnemyDefeated);
        }

        public override void OnStateExit()
        {
            _enemy.OnDefeated.RemoveListener(OnEnemyDefeated);
        }

        private void OnEnemyDefeated(IEnemy arg0)
        {
            _pegasus.StateMachine.SetState(new PegasusPatrolState(_pegasus));
        }
    }
}
