/*
 * Sends the Pegasus running to its feeder, where it plays the feed animation and starts the
 * feeder's timed state. When the feeder's current transition finishes, one feeding is counted and
 * patrol resumes.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class PegasusEatState : BaseState
    {
        private readonly Pegasus _pegasus;

        public PegasusEatState(Pegasus pegasus)
        {
            _pegasus = pegasus;
        }

        public override IEnumerator Tick()
        {
            // Runs to the feeder's road point, then faces the feeder itself.
            yield return _pegasus.MoveToPoint(_pegasus.Feeder.RoadPoint, true, null);
            _pegasus.StopMoving();
            _pegasus.SetDirection(_pegasus.Feeder.transform.position, false);
            _pegasus.Animator.Play("feed");
            _pegasus.Feeder.ActivateManualTimeState();
        }

        public override void OnStateEnter()
        {
            _pegasus.Speed = _pegasus.RunSpeed;
            // The listener is attached to the transition of the feeder's current state when the
            // state is entered; OnStateExit removes it from the then-current state.
            _pegasus.Feeder.CurrentStateData.Transition.OnTransitionFinished.AddListener(OnTransitionFinished);
        }

        public override void OnStateExit()
        {
            _pegasus.Feeder.CurrentStateData.Transition.OnTransitionFinished.RemoveListener(OnTransitionFinished);
        }

        private void OnTransitionFinished(StateTransition transition)
        {
            // The FeededTimes setter may mark the Pegasus as fed and disable the feeder.
            _pegasus.FeededTimes++;
            _pegasus.StateMachine.SetState(new PegasusPatrolState(_pegasus));
        }
    }
}
