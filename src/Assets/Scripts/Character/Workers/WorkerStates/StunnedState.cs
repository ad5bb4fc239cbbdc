/*
 * Stun that holds a worker until a spawned interactable is completed or 30 seconds pass, whichever
 * comes first. Entry cancels the worker's current interaction, stops it, fires the Stun trigger
 * and instantiates the prefab as a child. Both ways out go through ToDefaultState, and exit
 * cancels and destroys the spawned interactable.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class StunnedState : BaseState
    {
        private static readonly int IsStunned = Animator.StringToHash("Stun");

        private readonly IWorker _worker;
        private readonly Interactable.InteractableObject _removeStunInteractablePrefab;
        private readonly CUnitController _unitController;
        private Interactable.InteractableObject _removeStunInteractable;

        public StunnedState(IWorker worker, Interactable.InteractableObject stunPrefab)
        {
            _worker = worker;
            _unitController = CUnitController.Instance;
            _removeStunInteractablePrefab = stunPrefab;
        }

        public override IEnumerator Tick()
        {
            yield return null;
            // Timeout fallback for when the interactable is not finished.
            yield return new WaitForSeconds(30);
            _worker.ToDefaultState();
        }

        public override void OnStateExit()
        {
            // Exit relies on OnStateEnter having created the interactable.
            _removeStunInteractable.CancelInteraction();
            Object.Destroy(_removeStunInteractable.gameObject);
        }

        public override void OnStateEnter()
        {
            _worker.CurrentTarget?.CancelInteraction();
            _worker.CharacterController.StopMoving();

            _worker.CharacterController.Animator.SetTrigger(IsStunned);
            _removeStunInteractable = Object.Instantiate(_removeStunInteractablePrefab, _worker.transform);
            _removeStunInteractable.StatesApi.OnAllStatesFinished.AddListener(() => { _worker.ToDefaultState(); });
        }
    }
}
