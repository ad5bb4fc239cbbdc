/*
 * State for a worker performing an interaction. Entry stops it, turns it to the target's look
 * direction and plays the animation that the target's current state data gives for this worker
 * type. Animation sync events from the character are forwarded to the target's state data, and a
 * cancellation by the target calls StopWorking. Exit removes both subscriptions and makes the
 * worker visible.
 */
namespace game
{
    public class WorkingState : BaseState
    {
        private readonly IWorker _worker;
        private readonly Interactable.InteractableObject _target;

        public WorkingState(IWorker worker, Interactable.InteractableObject target)
        {
            _worker = worker;
            _target = target;
        }

        public override void OnStateEnter()
        {
            _worker.CharacterController.StopMoving();
            _worker.CharacterController.SetDirection(_target.LookDirection);
            _worker.CharacterController.PlayAnimation(_target.CurrentStateData.GetAnimationByWorkerType(_worker.WorkerType));
            _target.CancelInteractionDelegates.Add(OnInteractionCanceled);
            
            _worker.CharacterController.AnimationSyncEvent.AddListener(ProcessAnimationSync);
        }

        private void OnInteractionCanceled()
        {
            _worker.StopWorking();
        }

        public override void OnStateExit()
        {
            _target.CancelInteractionDelegates.Remove(OnInteractionCanceled);
            _worker.CharacterController.AnimationSyncEvent.RemoveListener(ProcessAnimationSync);
            _worker.CharacterController.IsVisible = true;
        }

        private void ProcessAnimationSync()
        {
            // Reads CurrentStateData when each event fires, so it follows the target's state as
            // that state changes.
            _target.CurrentStateData.TriggerAnimationSync();
        }
    }
}
