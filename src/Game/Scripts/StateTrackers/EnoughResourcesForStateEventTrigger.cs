/*
 * Fires once, when the level has enough resources to pay the price of the target object's current
 * state. After Init subscribes it, every resource-count change re-checks the state name and the
 * price, and the trigger unsubscribes itself once it fires. StateName limits which state counts,
 * and an empty name accepts any state.
 */
using UnityEngine;
using Interactable;

namespace game
{
    public class EnoughResourcesForStateEventTrigger : GameEventTrigger
    {
        public InteractableObject TargetObject;
        /// <summary>
        /// Compared with CurrentStateData.StateName, and IsNullOrEmpty treats an empty string the
        /// same as null.
        /// </summary>
        public string StateName; // if null, called for any state transition

        private CLevelController _levelController;

        public override void Init()
        {
            _levelController = CLevelController.Instance;
            _levelController.OnResourceCountChange.AddListener(OnResourceCountChange);
        }

        /// <summary>
        /// A null CurrentStateData, or a state whose name differs from a non-empty StateName, makes
        /// this change a no-op, so the trigger waits for a later change.
        /// </summary>
        private void OnResourceCountChange()
        {
            if (TargetObject.CurrentStateData == null ||
                (!string.IsNullOrEmpty(StateName) && TargetObject.CurrentStateData.StateName != StateName))
            {
                return;
            }

            ResourceList resourceList = TargetObject.CurrentStateData.Price.Resources;

            if (_levelController.EnoughResources(resourceList))
            {
                Trigger();
                // Removing the listener after Trigger stops further price checks, because Trigger
                // would ignore repeat calls anyway.
                _levelController.OnResourceCountChange.RemoveListener(OnResourceCountChange);
            }
        }

        /// <summary>
        /// In the editor, an unset TargetObject is filled from the first object pointed at by a
        /// CTutorialHint on the same GameObject, and StateName is set to that object's first state.
        /// </summary>
        private void OnValidate()
        {
            if (TargetObject == null)
            {
                CTutorialHint hint = GetComponent<CTutorialHint>();

                if (hint == null || hint.ObjectsToPoint.Count == 0)
                {
                    return;
                }

                TargetObject = hint.ObjectsToPoint[0].GetComponent<InteractableObject>();

                if (TargetObject != null && TargetObject.StatesApi.GetStates.Count > 0)
                {
                    StateName = TargetObject.StatesApi.GetStates[0].StateName;
                }
            }
        }
    }
}
