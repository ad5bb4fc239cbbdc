/*
 * Fires OnProgressReached once per matching transition, when its progress reaches TargetProgress.
 * Each started transition of the target state, or of any state when the name is empty, resets the
 * once-only flag and subscribes to that transition's progress events.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
  public class OnStateProgressInvoke : MonoBehaviour
  {
    public string TargetStateName;

    [Range(0, 1)] 
    public float TargetProgress;

    public UnityEvent OnProgressReached = new UnityEvent();

    private InteractableObject _interactableObject;
    private bool _isInvoked;

    private void Awake()
    {
      _interactableObject = GetComponentInParent<InteractableObject>();
      _interactableObject.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
    }

    private void OnStateTransitionStarted(StateTransition transition)
    {
      if (!string.IsNullOrEmpty(TargetStateName) && transition.State.StateName != TargetStateName) return;
      _isInvoked = false;
      transition.OnTransitionProgress.AddListener(OnTransitionProgress);
    }

    private void OnTransitionProgress(StateTransition transition)
    {
      // With TargetProgress 0.5 and updates at 0.3, 0.6 and 0.9, the event fires only at 0.6.
      if (transition.Progress >= TargetProgress && !_isInvoked)
      {
        _isInvoked = true;
        OnProgressReached.Invoke();
      }
    }
  }
}
