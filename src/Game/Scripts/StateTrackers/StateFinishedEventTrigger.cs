/*
 * Fires once when a transition into StateName finishes on the object. A finish listener is added
 * as each matching transition starts, and the object is stored as the dynamic object before
 * Trigger.
 */
using Interactable;

namespace game
{
    public class StateFinishedEventTrigger : GameEventTrigger
    {
        public InteractableObject Object;
        public string StateName;

        public override void Init()
        {
            Object.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
        }

        private void OnStateTransitionStarted(StateTransition transition)
        {
            // Matching is exact, so a null or empty StateName matches only a state with that same
            // name.
            if (transition.State.StateName == StateName)
            {
                transition.OnTransitionFinished.AddListener(data => {
                    if (IsTriggered)
                    {
                        return;
                    }
                    AddDynamicObject(Object.gameObject);
                    Trigger();
                });
            }
        }
    }
}
