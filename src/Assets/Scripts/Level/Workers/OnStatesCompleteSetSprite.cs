/*
 * Switches this object's SpriteRenderer to LastSprite when the parent InteractableObject reports
 * that all its states are finished. The handler is registered in Awake.
 */
using UnityEngine;

namespace Interactable
{
  public class OnStatesCompleteSetSprite : MonoBehaviour
  {
    public Sprite LastSprite;

    private SpriteRenderer _spriteRenderer;
    private InteractableObject _interactableObject;

    private void Awake()
    {
      _spriteRenderer = GetComponent<SpriteRenderer>();
      _interactableObject = GetComponentInParent<InteractableObject>();
      _interactableObject.StatesApi.OnAllStatesFinished.AddListener(OnStatesComplete);
    }

    private void OnStatesComplete()
    {
      _spriteRenderer.sprite = LastSprite;
    }
  }
}
