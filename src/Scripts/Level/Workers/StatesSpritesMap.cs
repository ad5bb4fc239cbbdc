/*
 * Maps state names to sprites and applies the matching sprite whenever the parent
 * InteractableObject enters a new state. With ExecOnStart it also applies the sprite for the state
 * that is current at Start. Names missing from Map leave the sprite unchanged.
 */
using System;
using UnityEngine;

namespace Interactable
{
  /// <summary>
  /// Closes the generic dictionary over string and Sprite so it can serve as the Map field's type.
  /// </summary>
  [Serializable]
  public class StateNameToSpriteDict : game.UnitySerializedDictionary<string, Sprite>
  {
  }

  public class StatesSpritesMap : MonoBehaviour
  {
    public StateNameToSpriteDict Map;
    public bool ExecOnStart;

    private SpriteRenderer _spriteRenderer;
    private InteractableObject _interactableObject;

    private void Awake()
    {
      _spriteRenderer = GetComponent<SpriteRenderer>();
      _interactableObject = GetComponentInParent<InteractableObject>();
      _interactableObject.StatesApi.OnNewCurrentState.AddListener(stateInfo =>
      {
        OnNewState(stateInfo.State.StateName);
      });
    }

    private void Start()
    {
      if (ExecOnStart)
      {
        OnNewState(_interactableObject.CurrentStateData.StateName);
      }
    }

    private void OnNewState(string stateName)
    {
      if (Map.ContainsKey(stateName))
      {
        _spriteRenderer.sprite = Map[stateName];
      }
    }
  }
}
