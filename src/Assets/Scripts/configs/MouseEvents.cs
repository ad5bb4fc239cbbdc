/*
 * Turns Unity mouse callbacks on the object's collider into four UnityEvents: enter, exit, left
 * click and right click. A 2D collider is preferred, with a 3D collider as fallback, and disabling
 * that collider is how interaction is switched off. Clicks fire on button release and are limited
 * to one per frame across all objects through a shared frame number.
 */
using UnityEngine;
using UnityEngine.Events;
using Common;

namespace game
{
    public class MouseEvents : MonoBehaviour, Interactable.IMouseEvents
    {
        public UnityEvent OnMouseEnterInteraction { get; } = new UnityEvent();
        public UnityEvent OnMouseLeftDownInteraction { get; } = new UnityEvent();
        public UnityEvent OnMouseRightDownInteraction { get; } = new UnityEvent();
        public UnityEvent OnMouseExitInteraction { get; } = new UnityEvent();

        /// <summary>
        /// While set, writes to IsInteractionDisabled are ignored, so the collider keeps its
        /// current enabled state.
        /// </summary>
        public bool InteractionLock { get; set; }
        
        private Collider2D _collider;
        private Collider _collider3d;

        public virtual bool IsInteractionDisabled
        {
            // Reads whichever collider Awake found. It relies on the object having a 2D or a 3D
            // collider.
            get => _collider != null ? !_collider.enabled : !_collider3d.enabled;
            set
            {
                if (InteractionLock) return;

                if (_collider != null) _collider.enabled = !value;
                else _collider3d.enabled = !value; 
            }
        }

        public void ClearAllListeners()
        {
            OnMouseEnterInteraction.RemoveAllListeners();
            OnMouseExitInteraction.RemoveAllListeners();
            OnMouseLeftDownInteraction.RemoveAllListeners();
            OnMouseRightDownInteraction.RemoveAllListeners();
        }

        private void Awake()
        {
            _collider = GetComponent<Collider2D>();
            if (_collider == null)
                _collider3d = GetComponent<Collider>();
        }

        protected void OnMouseEnter()
        {
            if (IsInteractionDisabled) return;
            OnMouseEnterInteraction.Invoke();
        }

        public void OnMouseOver()
        {
            if (IsInteractionDisabled) return;
            
            // Button-up is checked, so the event fires on release. The shared frame number stops a
            // second object, or a right click in the same frame, from also handling it.
            if (Input.GetMouseButtonUp(0) && CommonIncludes.LastClickFrameNumber != Time.frameCount)
            {
                CommonIncludes.LastClickFrameNumber = Time.frameCount;
                OnMouseLeftDownInteraction.Invoke();
            }

            if (Input.GetMouseButtonUp(1) && CommonIncludes.LastClickFrameNumber != Time.frameCount)
            {
                CommonIncludes.LastClickFrameNumber = Time.frameCount;
                OnMouseRightDownInteraction.Invoke();
            }
        }

        protected void OnMouseExit()
        {
            if (IsInteractionDisabled) return;
            OnMouseExitInteraction.Invoke();
        }
    }
}
