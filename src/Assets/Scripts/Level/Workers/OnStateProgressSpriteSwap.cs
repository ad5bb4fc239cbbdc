/*
 * Steps through SpritesToShow as a transition advances, for the related state or for any state
 * when the name is empty. It does this by subscribing to each started transition's progress
 * events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
  public class OnStateProgressSpriteSwap : MonoBehaviour
  {
    public string RelatedStateName;
    public List<Sprite> SpritesToShow;

    private SpriteRenderer _spriteRenderer;
    private InteractableObject _interactableObject;

    private void Awake()
    {
      _spriteRenderer = GetComponent<SpriteRenderer>();
      _interactableObject = GetComponentInParent<InteractableObject>();
      _interactableObject.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
    }

    private void OnStateTransitionStarted(StateTransition transition)
    {
      if (!string.IsNullOrEmpty(RelatedStateName) && transition.State.StateName != RelatedStateName) return;
      transition.OnTransitionProgress.AddListener(OnTransitionProgress);
    }

    private void OnTransitionProgress(StateTransition transition)
    {
      // Maps progress to an index. With 4 sprites, progress 0.1 gives round(0.4) - 1 = -1, which
      // is clamped to 0; progress 0.5 gives 1, and progress 1.0 gives 3, the last sprite.
      var index = (int) Mathf.Round(SpritesToShow.Count * transition.Progress) - 1;
      index = Math.Max(0, index);
      // Skips an index past the end, for example with an empty list, where the clamped index 0
      // exceeds Count - 1 = -1.
      if (index <= SpritesToShow.Count - 1)
      {
        _spriteRenderer.sprite = SpritesToShow[index];
      }
    }
  }
}
