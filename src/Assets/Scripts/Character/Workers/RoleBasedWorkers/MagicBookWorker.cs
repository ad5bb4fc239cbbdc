/*
 * Flying book worker that idles in FlyingWorkerIdleState and flies straight to targets through
 * FlyingToWork. Init runs the base setup first, then records the book's spawn position and a fixed
 * rotation, which HomeIdleState uses to put the book back.
 */
using UnityEngine;

namespace game
{
    public class MagicBookWorker : AbstractWorker
    {
        public Vector3 BookHomePos { get; private set; }
        public Vector3 BookHomeRotation { get; private set; }
            
        public override void ToDefaultState()
        {
            // The idle state gets true only when the book is leaving WorkingState; a null current
            // state counts as false.
            var flying = CharacterController.StateMachine.CurrentState != null &&
                         CharacterController.StateMachine.CurrentState.GetType() == typeof(WorkingState);
            CharacterController.StateMachine.SetState(new FlyingWorkerIdleState(this, flying));
        }

        public override bool IsFree()
        {
            return CharacterController.StateMachine.CurrentState.GetType() == typeof(FlyingWorkerIdleState) ||
                   CharacterController.StateMachine.CurrentState.GetType() == typeof(HomeIdleState);
        }
            
        public override void AddTarget(IWorkerTarget target)
        {
            CurrentTarget = target;
            // No danger check on the route, unlike AbstractWorker.AddTarget.
            CharacterController.StateMachine.SetState(new FlyingToWork(this, target));
        }
        
        protected override void Init()
        {
            base.Init();
            BookHomePos = transform.position;
            BookHomeRotation = new Vector3(-50, -50);
        }
    }
}
