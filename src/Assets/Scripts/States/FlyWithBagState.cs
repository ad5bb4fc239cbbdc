/*
 * Flying worker state that carries the bag to the base drop point, drops its contents, empties the
 * bag, and then returns the worker to its default state.
 */
using System.Collections;

namespace game
{
    public class FlyWithBagState : BaseState
    {
        private readonly CUnitController _unitController;
        private readonly IWorker _worker;

        public FlyWithBagState(IWorker worker)
        {
            _worker = worker;
            _unitController = CLevelController.Instance.GetUnitController();
        }

        public override IEnumerator Tick()
        {
            var dropPoint = _unitController.BaseResourceDropPoint;
            // The drop point is read when Tick starts.
            yield return _worker.CharacterController.FlyToPoint(dropPoint.Point.Position);
            dropPoint.DropResources(_worker.Bag);
            _worker.Bag = null;
            _worker.CharacterController.StopMoving();
            // Waits one frame after stopping before the default state is set.
            yield return null;
            _worker.ToDefaultState();
        }
    }
}
