/*
 * Shows a bubble with tooltipTitle at this object's position, using the level's shared bubble,
 * while the pointer is over the object as reported by a sibling IMouseEvents component.
 * ShowManually shows the same bubble for a set number of seconds. Both paths use the same show and
 * hide helpers.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class Tooltip : MonoBehaviour
    {
        [SerializeField] protected string tooltipTitle;

        public void ShowManually(float timeToShow)
        {
            // StartCoroutine cannot run on an inactive object, so the manual display is skipped
            // then.
            if (gameObject.activeSelf)
            {
                StartCoroutine(ShowBubbleCoroutine(timeToShow));
            }
        }

        private void Awake()
        {
            var mouseEvents = GetComponent<IMouseEvents>();
            if (mouseEvents == null)
            {
                Debug.LogError(gameObject.name + "::Tooltip - missing component implementing IMouseEvents interface!");
                return;
            }
            
            mouseEvents.OnMouseEnterInteraction.AddListener(MouseEnter);
            mouseEvents.OnMouseExitInteraction.AddListener(MouseExit);
        }

        private IEnumerator ShowBubbleCoroutine(float showTime)
        {
            var time = showTime;
            MouseEnter();

            // Counts down by frame time. A zero or negative time shows the bubble and hides it
            // again at once.
            while (time > 0)
            {
                time -= Time.deltaTime;
                yield return null;
            }

            MouseExit();
        }

        private void MouseEnter()
        {
            var bubble = new BubbleInfo(tooltipTitle, transform.position);
            CLevelController.Instance.Bubble.ShowBubble(bubble);
        }

        private void MouseExit()
        {
            CLevelController.Instance.Bubble.HideBubble();
        }
    }
}
