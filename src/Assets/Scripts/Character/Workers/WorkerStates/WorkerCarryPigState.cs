/*
 * Carrying state in which a worker and a pig walk to the worker's home together. Entry parks the
 * pig's own state machine in EmptyState, copies the worker's speed and starts the pig moving. When
 * the worker arrives it enters HomeIdleState, and exit stops the pig, turns it to face and
 * switches its interactable to the manual time state.
 */
using System.Collections;

namespace game
{
    public class WorkerCarryPigState : BaseState
    {
        private readonly Pig _pig;
        private readonly IWorker _worker;

        public WorkerCarryPigState(IWorker worker, Pig pig)
        {
            _pig = pig;
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            yield return _worker.CharacterController.MoveToPoint(_worker.HomePoint, true);
            _worker.StateMachine.SetState(new HomeIdleState(_worker));
        }

        public override void OnStateEnter()
        {
            _pig.StateMachine.SetState(new EmptyState());
            // Matching speed keeps the pig level with the worker on the way.
            _pig.Speed = _worker.CharacterController.Speed;
            _pig.StartCoroutine(_pig.MoveToPoint(_worker.HomePoint, true));
        }

        public override void OnStateExit()
        {
            _pig.StopMoving();
            _pig.RotateFace();
            _pig.InteractableObject.ActivateManualTimeState();
        }
    }
}
