/*
 * Defines the contract for objects that expose mouse enter, exit, left-down and right-down
 * UnityEvents, two interaction flags, and a way to clear all listeners.
 */
using UnityEngine.Events;

namespace Interactable
{
    public interface IMouseEvents
    {
        bool IsInteractionDisabled { get; set; }
        bool InteractionLock { get; set; }

        void ClearAllListeners();

        UnityEvent OnMouseEnterInteraction { get; }
        UnityEvent OnMouseExitInteraction { get; }
        UnityEvent OnMouseLeftDownInteraction { get; }
        UnityEvent OnMouseRightDownInteraction { get; }
    }
}
