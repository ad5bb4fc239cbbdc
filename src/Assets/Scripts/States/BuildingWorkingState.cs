/*
 * Worker state for a worker inside a building: it is stopped and hidden on entry and shown again
 * on exit.
 */
namespace game
{
    public class BuildingWorkingState : BaseState
    {
        private IWorker _worker;

        public BuildingWorkingState(IWorker worker)
        {
            _worker = worker;
        }
        
        public override void OnStateEnter()
        {
            _worker.CharacterController.StopMoving();
            _worker.CharacterController.IsVisible = false;
        }

        public override void OnStateExit()
        {
            _worker.CharacterController.IsVisible = true;
        }
    }
}
