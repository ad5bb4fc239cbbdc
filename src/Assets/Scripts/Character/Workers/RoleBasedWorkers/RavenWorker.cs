/*
 * Raven worker that idles in FlyingWorkerIdleState, always entered with false, and counts as free
 * there or in HomeIdleState. It flies directly to any target through FlyingToWork, without the
 * base class's route danger check.
 */
namespace game
{
    public class RavenWorker : AbstractWorker
    {
        public override void ToDefaultState()
        {
            CharacterController.StateMachine.SetState(new FlyingWorkerIdleState(this, false));
        }

        public override bool IsFree()
        {
            return CharacterController.StateMachine.CurrentState.GetType() == typeof(FlyingWorkerIdleState) ||
                   CharacterController.StateMachine.CurrentState.GetType() == typeof(HomeIdleState);
        }

        public override void AddTarget(IWorkerTarget target)
        {
            CurrentTarget = target;
            CharacterController.StateMachine.SetState(new FlyingToWork(this, target));
        }
    }
}
