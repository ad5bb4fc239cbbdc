/*
 * Turns EventSystem pointer callbacks into UnityEvents for hover and left or right click. The
 * object's 2D collider, or else its 3D collider, serves as the interaction switch, so disabling
 * stops raycasts reaching it, and InteractionLock freezes that switch. Enter and click events are
 * limited to one per frame across all instances through shared frame numbers in CommonIncludes, so
 * overlapping objects do not both react to one pointer action. Clicks fire on button release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using game;

namespace Interactable
{
	public class InteractionController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IMouseEvents
	{
		public bool DisableOnStart;

		private Collider2D _collider;

		private Collider _collider3d;

		private bool _isMouseOver;

		public bool InteractionLock { get; set; }

		public UnityEvent OnMouseEnterInteraction { get; } = new UnityEvent();

		public UnityEvent OnMouseLeftDownInteraction { get; } = new UnityEvent();

		public UnityEvent OnMouseRightDownInteraction { get; } = new UnityEvent();

		public UnityEvent OnMouseExitInteraction { get; } = new UnityEvent();

		public virtual bool IsInteractionDisabled
		{
			get
			{
				// With no collider at all the object counts as disabled, and a 2D collider takes
				// precedence over a 3D one.
				if (_collider == null && _collider3d == null)
				{
					return true;
				}
				if (_collider != null)
				{
					return !_collider.enabled;
				}
				return !_collider3d.enabled;
			}
			set
			{
				if (!InteractionLock)
				{
					if (_collider != null)
					{
						_collider.enabled = !value;
					}
					else if (_collider3d != null)
					{
						_collider3d.enabled = !value;
					}
					// OnPointerExit ignores exits while disabled, so disabling a hovered object
					// sends the exit here instead.
					if (value && _isMouseOver)
					{
						OnMouseExitInteraction.Invoke();
					}
				}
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
			{
				_collider3d = GetComponent<Collider>();
			}
		}

		private void Start()
		{
			// Done in Start, after Awake has found the collider.
			if (DisableOnStart)
			{
				IsInteractionDisabled = true;
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// Tracked even while disabled so a later disable knows whether to send an exit.
			_isMouseOver = true;
			// Only the first object entered in a frame fires; e.g. two overlapping colliders
			// entered together give one enter.
			if (!IsInteractionDisabled && CommonIncludes.LastMouseEnterFrameNumber != Time.frameCount)
			{
				CommonIncludes.LastMouseEnterFrameNumber = Time.frameCount;
				OnMouseEnterInteraction.Invoke();
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			_isMouseOver = false;
			if (!IsInteractionDisabled)
			{
				OnMouseExitInteraction.Invoke();
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (IsInteractionDisabled)
			{
				return;
			}
			// Left and right share LastClickFrameNumber, so if both buttons are released in one
			// frame only the left click fires.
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

		public void OnPointerClick(PointerEventData eventData)
		{
		}
	}
}
