/*
 * State for a worker caught in a trap. Entry cancels its interaction, stops it on the stand pose,
 * disables its collider, unregisters it and moves it onto the trap's road point. When all of the
 * trap interactable's states finish, the worker goes to AwakeAnimationState. Exit drops the
 * listener and undoes the collider and registration changes.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class WorkerTrappedState : BaseState
    {
        private readonly IWorker _worker;
        private readonly Interactable.InteractableObject _trapInteractable;

        public WorkerTrappedState(IWorker worker, Interactable.InteractableObject trapInteractable)
        {
            _worker = worker;
            _trapInteractable = trapInteractable;
        }

        public override IEnumerator Tick()
        {
            yield return null;

            // Subscribed from Tick after one frame rather than on entry. The endless loop below
            // keeps Tick running, so the state ends only through the trap release or another
            // SetState.
            _trapInteractable.StatesApi.OnAllStatesFinished.AddListener(OnTrapReleased);
            
            while (true) yield return null;
        }

        public override void OnStateEnter()
        {
            if (_worker.CurrentTarget != null)
            {
                _worker.CurrentTarget.CancelInteraction();
            }

            _worker.CharacterController.StopMoving();
            _worker.CharacterController.Animator.Play("stand");
            _worker.CharacterController.Collider.enabled = false;
            CLevelController.Instance.GetUnitController().UnregisterWorker(_worker);
            // Snaps the worker onto the trap position.
            _worker.CharacterController.SetCurrentPosition(_trapInteractable.RoadPoint.Position);
        }

        private void OnTrapReleased()
        {
            _worker.StateMachine.SetState(new AwakeAnimationState(_worker));
        }

        public override void OnStateExit()
        {
            _trapInteractable.StatesApi.OnAllStatesFinished.RemoveListener(OnTrapReleased);
            _worker.CharacterController.Collider.enabled = true;
            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);
        }
    }
}
