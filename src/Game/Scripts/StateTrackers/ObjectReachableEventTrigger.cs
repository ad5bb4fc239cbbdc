/*
 * Fires once when a road-danger change leaves the object's road point reachable for the level's
 * units. The check runs only on those change events.
 */
using UnityEngine;
using Interactable;

namespace game
{
    public class ObjectReachableEventTrigger : GameEventTrigger
    {
        public InteractableObject InteractableObject;

        public override void Init()
        {
            CLevelController.Instance.OnRoadDangerChange.AddListener(OnRoadDangerChange);
        }

        private void OnRoadDangerChange()
        {
            // A missing object skips the check without firing.
            if (IsTriggered || InteractableObject == null)
                return;

            if (CLevelController.Instance.GetUnitController().IsPointReachable(InteractableObject.RoadPoint))
            {
                Trigger();
            }
        }
        /// <summary>
        /// In the editor, an unset object is filled from the first object pointed at by a
        /// CTutorialHint on the same GameObject.
        /// </summary>
        private void OnValidate()
        {
            if (InteractableObject == null)
            {
                CTutorialHint hint = GetComponent<CTutorialHint>();

                if (hint == null || hint.ObjectsToPoint.Count == 0)
                {
                  return;
                }

                InteractableObject = hint.ObjectsToPoint[0].GetComponent<InteractableObject>();
            }
        }
    }
}
