/*
 * Shows a canvas progress bar while a transition of a selected state runs, fills its image with
 * the transition's progress and hides the canvas when the transition finishes. Awake prepares the
 * visible and invisible name lists, adds TargetStateName to the visible list, and starts with the
 * canvas hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Interactable
{
  public class OnStateProgressTimebar : MonoBehaviour
  {
    public string TargetStateName;
    public List<string> VisibleInStates;
    public List<string> InvisibleInStates;

    private InteractableObject _interactableObject;
    private Canvas _canvas;
    private Image _progressBarFillImage;

    private void Awake()
    {
      if (VisibleInStates == null)
      {
        VisibleInStates = new List<string>();
      }

      if (InvisibleInStates == null)
      {
        InvisibleInStates = new List<string>();
      }

      if (!string.IsNullOrEmpty(TargetStateName))
      {
        VisibleInStates.Add(TargetStateName);
      }

      _interactableObject = GetComponentInParent<InteractableObject>();
      _canvas = GetComponent<Canvas>();
      _canvas.enabled = false;
      // The fill image must be on the first child of the first child of this object.
      _progressBarFillImage = transform.GetChild(0).GetChild(0).GetComponent<Image>();
      _interactableObject.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
    }

    private void OnStateTransitionStarted(StateTransition transition)
    {
      // An empty visible list allows every state. Names in the invisible list are then excluded,
      // and a transition that is not shown also hides a bar left on from an earlier one.
      if (VisibleInStates.Count > 0 && !VisibleInStates.Contains(transition.State.StateName))
      {
        _canvas.enabled = false;
        return;
      }

      if (InvisibleInStates.Count > 0 && InvisibleInStates.Contains(transition.State.StateName))
      {
        _canvas.enabled = false;
        return;
      }

      _canvas.enabled = true;
      transition.OnTransitionProgress.AddListener(t => { _progressBarFillImage.fillAmount = t.Progress; });
      transition.OnTransitionFinished.AddListener(t => { _canvas.enabled = false; });
    }
  }
}
