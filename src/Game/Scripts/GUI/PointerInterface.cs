/*
 * Forwards pointer enter and exit from the UI event system as events that carry this GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace game
{
    public class PointerInterface : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public UnityGameObjectEvent PointerEnter = new UnityGameObjectEvent();
        public UnityGameObjectEvent PointerExit = new UnityGameObjectEvent();

        public void OnPointerEnter(PointerEventData eventData)
        {
            PointerEnter.Invoke(gameObject);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            PointerExit.Invoke(gameObject);
        }
    }

    /// <summary>
    /// A non-generic subclass, so the event can be assigned in the Inspector.
    /// </summary>
    public class UnityGameObjectEvent : UnityEvent<GameObject>{}
}
