/*
 * State that carries a full bag to a drop point, empties it there and returns the worker to its
 * default state. The drop point is fixed in the constructor. While the worker moves, a road danger
 * change either blocks the worker or restarts the state, so the drop point is looked up again.
 */
using System.Collections;

namespace game
{
    public class MoveWithBagState : BaseState
    {
        private readonly CUnitController _unitController;
        private readonly IWorker _worker;
        private readonly bool _useBaseDropPoint;
        private readonly ResourcesDropPoint _dropPoint;

        public MoveWithBagState(IWorker worker, bool useBaseDropPoint = false)
        {
            _worker = worker;
            _useBaseDropPoint = useBaseDropPoint;
            _unitController = CLevelController.Instance.GetUnitController();
            // Scared workers use the base drop point; otherwise the unit controller picks one for
            // the bag, so Bag must already be set before construction.
            _dropPoint = _useBaseDropPoint
                ? _unitController.BaseResourceDropPoint
                : _unitController.GetResourceDropPoint(_worker.Bag);
        }

        public override IEnumerator Tick()
        {
            yield return _worker.CharacterController.MoveToPoint(_dropPoint.Point, true);
            // Drops before clearing, because the Bag setter nulls the bag and turns off the IsBag
            // animator flag.
            _dropPoint.DropResources(_worker.Bag);
            _worker.Bag = null;
            _worker.CharacterController.StopMoving();
            // Waits one frame after stopping before handing over to ToDefaultState.
            yield return null;
            _worker.ToDefaultState();
        }

        public override void OnStateEnter()
        {
            _worker.SetSpeedMode(WorkerSpeedMode.RUN);
            CLevelController.Instance.OnRoadDangerChange.AddListener(CheckForRoadBlock);
        }

        public override void OnStateExit()
        {
            CLevelController.Instance.OnRoadDangerChange.RemoveListener(CheckForRoadBlock);
        }

        private void CheckForRoadBlock()
        {
            // A blocked route home takes priority over a blocked route to the drop point.
            if (CWaypoints.Instance.GetRoadDangerousPoint(
                _worker.CharacterController.CurrentRoadPoint,
                _worker.HomePoint) != null)
            {
                _worker.StateMachine.SetState(new BlockedState(_worker));
                return;
            }

            //check for path for point to outside
            if (CWaypoints.Instance.GetRoadDangerousPoint(_worker.CharacterController.CurrentRoadPoint,
                _dropPoint.Point) != null)
            {
                // A fresh instance reruns the constructor with the same flag, so a non-base drop
                // point is requested from the unit controller again.
                _worker.StateMachine.SetState(new MoveWithBagState(_worker, _useBaseDropPoint));
            }
        }
    }
}
