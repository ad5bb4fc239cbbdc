/*
 * Holds a goblin or a goblin thief in place with a hero for a fixed time. Each constructor sets
 * only one of the two enemy fields, and Tick acts on whichever one is set. Both units stop, and
 * one frame later they face each other and play "attack". After the detention time, a goblin goes
 * back to its main state and a goblin thief switches to panic. The hero is always returned to its
 * default state on exit.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class GoblinDetainedState : BaseState
    {
        private readonly Goblin _goblin;
        private readonly GoblinThief _goblinThief;
        private readonly IWorker _hero;

        public GoblinDetainedState(Goblin goblin, IWorker hero)
        {
            _goblin = goblin;
            _hero = hero;
        }

        public GoblinDetainedState(GoblinThief goblinThief, IWorker hero)
        {
            _goblinThief = goblinThief;
            _hero = hero;
        }


        public override IEnumerator Tick()
        {
            IEnemy enemy;
            if (_goblin != null)
            {
                enemy = _goblin;
            }
            else
            {
                enemy = _goblinThief;
            }

            // Both units are stopped first; turning and the attack wait one frame until after the
            // stop.
            enemy.CharacterController.StopMoving();
            _hero.CharacterController.StopMoving();

            yield return null;

            enemy.CharacterController.SetDirection(_hero.transform.position, false);
            enemy.CharacterController.Animator.Play("attack");
            _hero.CharacterController.SetDirection(enemy.CharacterController.transform.position, false);
            _hero.CharacterController.Animator.Play("attack");
            
            // Takes the detention time from whichever enemy this state was built for.
            var detentionTime = _goblin != null ? _goblin.DetentionTime : _goblinThief.DetentionTime;
            yield return new WaitForSeconds(detentionTime);
            if (_goblin != null)
            {
                _goblin.GoToMainState();
            }
            else
            {
                _goblinThief.StateMachine.SetState(new GoblinThiefPanicState(_goblinThief));
            }
        }

        public override void OnStateExit()
        {
            _hero.ToDefaultState();
        }
    }
}
