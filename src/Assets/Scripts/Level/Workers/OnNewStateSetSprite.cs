/*
 * Sets this object's SpriteRenderer to StateSprite when the parent InteractableObject enters the
 * state named StateName. It subscribes in Awake, so only state changes after that are seen, and
 * entering any other state keeps the current sprite.
 */
using UnityEngine;

namespace Interactable
{
  public class OnNewStateSetSprite : MonoBehaviour
  {
    public string StateName;
    public Sprite StateSprite;

    private SpriteRenderer _spriteRenderer;
    private InteractableObject _interactableObject;

    private void Awake()
    {
      _spriteRenderer = GetComponent<SpriteRenderer>();
      _interactableObject = GetComponentInParent<InteractableObject>();
      _interactableObject.StatesApi.OnNewCurrentState.AddListener(OnNewState);
    }

    private void OnNewState(StateInfo stateInfo)
    {
      if (stateInfo.State.StateName == StateName)
      {
        _spriteRenderer.sprite = StateSprite;
      }
    }
  }
}
