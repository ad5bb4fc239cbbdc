/*
 * Fires once when the object enters a new current state, with any name when StateName is empty.
 * The object is stored as the dynamic object before Trigger.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class NewCurrentStateEventTrigger : GameEventTrigger
    {
        public InteractableObject Object;
        public string StateName;

        public override void Init()
        {
            Object.StatesApi.OnNewCurrentState.AddListener(OnNewCurrentState);
        }

        private void OnNewCurrentState(StateInfo info)
        {
            if (!IsTriggered)
            {
                if (string.IsNullOrEmpty(StateName) || info.State.StateName == StateName)
                {
                    // Set before Trigger so that OnTriggerActivated listeners can already read it.
                    AddDynamicObject(Object.gameObject);
                    Trigger();
                }
            }
        }
    }
}
