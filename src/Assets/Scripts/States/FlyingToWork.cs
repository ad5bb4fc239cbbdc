/*
 * Flying worker state that flies to the worker's current target and reports its arrival there. A
 * cancelled interaction sends the worker back to its default state.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class FlyingToWork : BaseState
    {
        private readonly IWorker _worker;
        /// <summary>
        /// Target whose cancel delegates are watched while this state is active.
        /// </summary>
        private readonly IWorkerTarget _target;
        
        public FlyingToWork(IWorker worker, IWorkerTarget target)
        {
            _worker = worker;
            _target = target;
        }
        
        public override IEnumerator Tick()
        {
            // The flight goes to the current target's offset point, read once at the start.
            var pos = _worker.CurrentTarget.OffsetPoint;
            yield return _worker.CharacterController.FlyToPoint(pos);
            _worker.CurrentTarget.OnWorkerArrived(_worker);
        }

        public override void OnStateEnter()
        {
            _target.CancelInteractionDelegates.Add(OnInteractionCanceled);
        }

        public override void OnStateExit()
        {
            _target.CancelInteractionDelegates.Remove(OnInteractionCanceled);
        }

        private void OnInteractionCanceled()
        {
            _worker.ToDefaultState();
        }
    }
}
