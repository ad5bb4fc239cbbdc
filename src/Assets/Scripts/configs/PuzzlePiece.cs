/*
 * A collectible puzzle piece keyed by the current level number. If the profile already holds its
 * flag, the piece hides itself in Awake. Clicking it disables further interaction, saves the flag,
 * plays the collect animation and hides the object after one second.
 */
using Common;
using Interactable;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class PuzzlePiece : MonoBehaviour
    {
        private string _puzzlePieceKey;
        private float _animationTime = 1;
        private Animator _animator;
        private InteractionController _interactionController;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _interactionController = GetComponent<InteractionController>();
            _interactionController.OnMouseLeftDownInteraction.AddListener(OnMouseLeftDown);

            _puzzlePieceKey = $"{PuzzlePieceUI.PuzzlePiecePrefix}{GameController.Instance.CurrentLevelNumber}";
            if (GameController.Instance.Profile.HasFlag(_puzzlePieceKey))
                gameObject.SetActive(false);
        }

        private void OnMouseLeftDown()
        {
            _interactionController.IsInteractionDisabled = true;
            StartCoroutine(CollectCoroutine());
        }

        private IEnumerator CollectCoroutine()
        {
            // The flag is saved before the animation wait, so it is recorded even if the wait
            // never finishes.
            GameController.Instance.Profile.SetFlag(_puzzlePieceKey);
            _animator.SetTrigger("Collect");
            yield return new WaitForSeconds(_animationTime);
            gameObject.SetActive(false);
        }
    }
}
