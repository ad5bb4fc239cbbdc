/*
 * Fires on the first left click on any object the sibling CTutorialHint points to, either its
 * dynamic objects or its fixed ObjectsToPoint. After that click it unsubscribes from every one of
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;

namespace game
{
     public class TutorialTargetClickedEventTrigger : GameEventTrigger
    {
        private IEnumerable<IMouseEvents> objectsToClick = new List<IMouseEvents>();

        public override void Init()
        {
            CTutorialHint hint = GetComponent<CTutorialHint>();

            if (hint.PointToDynamicObject)
            {
                // The Select query is deferred, so it runs again each time objectsToClick is
                // enumerated, including in OnMouseLeftDown.
                objectsToClick = hint.GetDynamicObjects().
                    Select(o => o.GetComponent<InteractableObject>()?.MouseEvents);
            }
            else
            {
                objectsToClick = hint.ObjectsToPoint.
                    Select(o => o.GetComponent<InteractableObject>()?.MouseEvents);
            }

            foreach (var mouseEvent in objectsToClick)
            {
                // Objects without an InteractableObject yield null and are skipped by the
                // null-conditional.
                mouseEvent?.OnMouseLeftDownInteraction.AddListener(OnMouseLeftDown);
            }

        }

        private void OnMouseLeftDown()
        {
            Trigger();
            foreach (var mouseEvent in objectsToClick)
            {
                mouseEvent?.OnMouseLeftDownInteraction.RemoveListener(OnMouseLeftDown);
            }
        }

    }
}
