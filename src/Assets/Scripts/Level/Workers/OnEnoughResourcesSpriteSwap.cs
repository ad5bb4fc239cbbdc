/*
 * Shows whether the player can afford the current state of the parent InteractableObject by
 * swapping between two sprites and setting the animator's bool parameter. Start subscribes to
 * level resource changes and to new current states, then checks once at once. When all states
 * finish, it unsubscribes from the level event and deactivates this object.
 */
using UnityEngine;

namespace Interactable
{
  public class OnEnoughResourcesSpriteSwap : MonoBehaviour
  {
    public Sprite EnoughResourcesSprite;
    public Sprite LackResourcesSprite;

    const string AnimatorParam = "Active";

    SpriteRenderer _spriteRenderer;
    InteractableObject _interactableObject;
    game.CLevelController _levelController;
    Animator _animator;

    void Start()
    {
      _spriteRenderer = GetComponent<SpriteRenderer>();
      _interactableObject = GetComponentInParent<InteractableObject>();
      _animator = GetComponent<Animator>();
      _levelController = game.CLevelController.Instance;
      _levelController.OnResourceCountChange.AddListener(OnResourceCountChange);

      _interactableObject.StatesApi.OnAllStatesFinished.AddListener(() =>
      {
        _levelController.OnResourceCountChange.RemoveListener(OnResourceCountChange);
        gameObject.SetActive(false);
      });

      _interactableObject.StatesApi.OnNewCurrentState.AddListener(stateInfo => { OnResourceCountChange(); });

      OnResourceCountChange();
    }

    private void OnResourceCountChange()
    {
      // With no current state data there is no price to check, so the sprite and animator keep
      // their last values.
      if (_interactableObject.CurrentStateData == null)
        return;

      var result = _levelController.EnoughResources(_interactableObject.CurrentStateData.Price
        .Resources);
      _spriteRenderer.sprite = result ? EnoughResourcesSprite : LackResourcesSprite;
      _animator.SetBool(AnimatorParam, result);
    }
  }
}
