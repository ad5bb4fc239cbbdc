/*
 * Picks a sprite by the index of each new current state of the parent InteractableObject, so
 * StateSprites[i] shows while state i is current.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
  public class OnStateChangeSpriteSwap : MonoBehaviour
  {
    public List<Sprite> StateSprites;

    SpriteRenderer _spriteRenderer;
    InteractableObject _interactableObject;

    private void Awake()
    {
      _spriteRenderer = GetComponent<SpriteRenderer>();
      _interactableObject = GetComponentInParent<InteractableObject>();
      _interactableObject.StatesApi.OnNewCurrentState.AddListener(OnStateChange);
    }

    private void OnStateChange(StateInfo stateInfo)
    {
      // States past the end of the list keep the last sprite shown; with three sprites, index 3
      // changes nothing.
      if (StateSprites.Count > stateInfo.StateIndex)
        _spriteRenderer.sprite = StateSprites[stateInfo.StateIndex];
    }
  }
}
