/*
 * Fires when a transition into StateName starts on the object. No dynamic object is stored, and
 * Trigger ignores calls after the first.
 */
using Interactable;

namespace game
{
    public class StateStartedEventTrigger : GameEventTrigger
    {
        public InteractableObject Object;
        public string StateName;

        public override void Init()
        {
            Object.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
        }

        private void OnStateTransitionStarted(StateTransition transition)
        {
            if (transition.State.StateName == StateName)
            {
                Trigger();
            }
        }
    }
}
