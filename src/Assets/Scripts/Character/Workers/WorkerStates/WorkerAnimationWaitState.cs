/*
 * State that holds a worker still on the stand animation. It cancels the worker's current
 * interaction and keeps the worker out of the unit controller's registry until the state ends.
 */
namespace game
{
    public class WorkerAnimationWaitState : BaseState
    {
        private readonly IWorker _worker;

        public WorkerAnimationWaitState(IWorker worker)
        {
            _worker = worker;
        }

        public override void OnStateEnter()
        {
            _worker.CurrentTarget?.CancelInteraction();
            CLevelController.Instance.GetUnitController().UnregisterWorker(_worker);
            _worker.CharacterController.StopMoving();
            _worker.CharacterController.Animator.Play("stand");
        }

        public override void OnStateExit()
        {
            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);
        }
    }
}
