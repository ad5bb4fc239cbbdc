/*
 * Petrification-style state that disables the worker's animator and spawns a stone, frozen or sand
 * interactable on it. Completing that interactable, or waiting 30 seconds, returns the worker to
 * its default state. The enum picks which level prefab the constructor uses. Exit re-enables the
 * animator and removes the spawned interactable.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class WorkerStonedState : BaseState
    {
        public enum StonedPrefabType
        {
            STONED,
            FROZEN,
            SAND
        }

        private readonly IWorker _worker;
        private Interactable.InteractableObject _removeStonedInteractable;
        private Interactable.InteractableObject _stonedPrefab;

        public WorkerStonedState(IWorker worker, StonedPrefabType prefabType)
        {
            _worker = worker;
            // An enum value without a case leaves the prefab null.
            switch (prefabType)
            {
                case StonedPrefabType.STONED:
                    _stonedPrefab = CLevelController.Instance.StonedInteractablePrefab;
                    break;
                case StonedPrefabType.FROZEN:
                    _stonedPrefab = CLevelController.Instance.FrozenInteractablePrefab;
                    break;
                case StonedPrefabType.SAND:
                    _stonedPrefab = CLevelController.Instance.SandInteractablePrefab;
                    break;
            }
        }

        public override IEnumerator Tick()
        {
            // Created in Tick rather than OnStateEnter, so it may not exist yet when the state is
            // left.
            _removeStonedInteractable = Object.Instantiate(_stonedPrefab, _worker.transform);
            // Requires a child transform named stoned_pos on the worker; Find returns null
            // otherwise.
            _removeStonedInteractable.transform.position = _worker.transform.Find("stoned_pos").position;
            _removeStonedInteractable.StatesApi.OnAllStatesFinished.AddListener(() => { _worker.ToDefaultState(); });


            yield return new WaitForSeconds(30f);
            _worker.ToDefaultState();
        }

        public override void OnStateExit()
        {
            _worker.CharacterController.Animator.enabled = true;
            // Null when the state ended before Tick instantiated the interactable.
            if (_removeStonedInteractable != null)
            {
                // Only an interaction that still has current state data is cancelled before the
                // object is destroyed.
                if (_removeStonedInteractable.StatesApi.CurrentStateData != null)
                {
                    _removeStonedInteractable.CancelInteraction();
                }

                Object.Destroy(_removeStonedInteractable.gameObject);
            }
        }

        public override void OnStateEnter()
        {
            _worker.CurrentTarget?.CancelInteraction();
            _worker.CharacterController.StopMoving();
            // Disabling the animator freezes the pose until exit.
            _worker.CharacterController.Animator.enabled = false;
        }
    }
}
