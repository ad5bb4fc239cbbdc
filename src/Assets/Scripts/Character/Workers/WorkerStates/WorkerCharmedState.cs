/*
 * State for a worker charmed by a succubus. The worker leaves the unit controller's registry and
 * follows the succubus at a distance, at her speed, until she is defeated, which sends it to
 * AwakeAnimationState. Exit removes the defeat listener and registers the worker again, whichever
 * way the state ends.
 */
using System.Collections;

namespace game
{
    public class WorkerCharmedState : BaseState
    {
        private readonly IWorker _worker;
        private readonly Succubus _succubus;

        public WorkerCharmedState(IWorker worker, Succubus succubus)
        {
            _worker = worker;
            _succubus = succubus;
        }

        public override IEnumerator Tick()
        {
            yield return null;
            // Copied after one frame so the follow keeps pace with the succubus.
            _worker.CharacterController.Speed = _succubus.CharacterController.Speed;
            _worker.CharacterController.Animator.Play("captivated");
            yield return _worker.CharacterController.FollowTargetAtDistance(_succubus.CharacterController, true);
        }

        public override void OnStateExit()
        {
            _succubus.OnDefeated.RemoveListener(OnDefeated);
            CLevelController.Instance.GetUnitController().RegisterWorker(_worker);
        }

        public override void OnStateEnter()
        {
            _succubus.OnDefeated.AddListener(OnDefeated);
            CLevelController.Instance.GetUnitController().UnregisterWorker(_worker);
        }

        private void OnDefeated(IEnemy enemy)
        {
            _worker.StateMachine.SetState(new AwakeAnimationState(_worker));
        }
    }
}
