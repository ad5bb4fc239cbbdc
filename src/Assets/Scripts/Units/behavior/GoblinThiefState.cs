/*
 * Holds the movement states of a goblin thief. MoveToBase walks to StartPoint and then switches to
 * the wait state. MoveToTarget walks to the target's road point and then starts working on it.
 * Panic runs back to StartPoint with the "IsScared" animator flag on, and moves 2 units faster
 * while it does. Each state names the next one when it finishes.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class GoblinThiefMoveToBase : BaseState
    {
        private GoblinThief _goblin;

        public GoblinThiefMoveToBase(GoblinThief goblin)
        {
            _goblin = goblin;
        }

        public override IEnumerator Tick()
        {
            yield return _goblin.CharacterController.MoveToPoint(_goblin.StartPoint, true);
            _goblin.StateMachine.SetState(new GoblinThiefWaitState(_goblin));
        }
    }

    public class GoblinThiefMoveToTarget : BaseState
    {
        private GoblinThief _goblin;
        private InteractableObject _target;

        public GoblinThiefMoveToTarget(GoblinThief goblin, InteractableObject target)
        {
            _goblin = goblin;
            _target = target;
        }

        public override IEnumerator Tick()
        {
            // Only reaching the target leads to GoblinThiefWorkState; leaving this state early
            // skips the work.
            yield return _goblin.CharacterController.MoveToPoint(_target.RoadPoint, true);
            _goblin.StateMachine.SetState(new GoblinThiefWorkState(_goblin, _target));
        }
    }
    public class GoblinThiefPanicState : BaseState
    {
        private GoblinThief _goblin;

        public GoblinThiefPanicState(GoblinThief goblin)
        {
            _goblin = goblin;
        }

        public override IEnumerator Tick()
        {
            // The flag is cleared only once the thief reaches StartPoint; leaving the state early
            // leaves it set.
            _goblin.CharacterController.Animator.SetBool("IsScared", true);
            yield return _goblin.CharacterController.MoveToPoint(_goblin.StartPoint, true);
            _goblin.CharacterController.Animator.SetBool("IsScared", false);
            _goblin.CharacterController.StateMachine.SetState(new GoblinThiefWaitState(_goblin));
        }

        /// <summary>
        /// The +2 here and the -2 on exit must stay paired, or each panic would change the thief's
        /// speed for good.
        /// </summary>
        public override void OnStateEnter()
        {
            _goblin.CharacterController.Speed += 2;
        }
        public override void OnStateExit()
        {
            _goblin.CharacterController.Speed -= 2;
        }
    }
}
