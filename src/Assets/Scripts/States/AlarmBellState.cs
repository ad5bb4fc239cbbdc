/*
 * Worker state that drops the current job and walks to an alarm point, then returns the worker to
 * its default state.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class AlarmBellState : BaseState
    {
        private readonly IWorker _worker;
        private readonly Point _point;
        
        public AlarmBellState(IWorker worker, Point alarmPoint)
        {
            _worker = worker;
            _point = alarmPoint;
        }
        
        public override IEnumerator Tick()
        {
            yield return _worker.CharacterController.MoveToPoint(_point);
            _worker.ToDefaultState();
        }

        public override void OnStateEnter()
        {
            // The current interaction is cancelled on entry, before the walk starts in Tick.
            _worker.CurrentTarget?.CancelInteraction();
        }
    }
}
