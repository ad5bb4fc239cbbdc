/*
 * Idle state for flying workers. A worker carrying a bag is sent straight to FlyWithBagState.
 * Otherwise the worker flies home if it is not already at its home point, then stops, faces front
 * and switches to HomeIdleState.
 */
using System.Collections;

namespace game
{
    public class FlyingWorkerIdleState : BaseState
    {
        private readonly IWorker _worker;
        private bool _skipStartFly;

        public FlyingWorkerIdleState(IWorker worker, bool skipStartFly = false)
        {
            _worker = worker;
            // Passed on to FlyToPoint for the flight home.
            _skipStartFly = skipStartFly;
        }

        public override IEnumerator Tick()
        {
            if (_worker.CharacterController.CurrentRoadPoint != _worker.HomePoint)
            {
                var point = _worker.HomePoint;
                yield return _worker.CharacterController.FlyToPoint(point.Position, _skipStartFly);
            }
            _worker.CharacterController.StopMoving();
            _worker.CharacterController.RotateFace();
            _worker.StateMachine.SetState(new HomeIdleState(_worker));
        }

        public override void OnStateEnter()
        {
            // The worker is registered with the unit controller each time this state is entered.
            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);
            if (_worker.Bag != null)
            {
                // The bag delivery replaces this state on entry.
                _worker.StateMachine.SetState(new FlyWithBagState(_worker));
            }
        }
    }
}
