/*
 * State that runs a worker to an interactable and tells the target once it arrives. Targets that
 * carry a CharacterController are followed; static targets are walked to, and a road danger change
 * can cancel the interaction on the way. While the state is active, a cancellation from the target
 * returns the worker to its default state.
 */
using System.Collections;

namespace game
{
    public class MovingToWorkState : BaseState
    {
        private readonly IWorker _worker;
        private readonly IWorkerTarget _target;

        public MovingToWorkState(IWorker worker, Interactable.InteractableObject target)
        {
            _worker = worker;
            _target = target;
        }

        public override IEnumerator Tick()
        {
            // Moving targets are chased; the danger listener is added only in the static branch.
            if (_target.gameObject.GetComponent<CharacterController>() != null)
            {
                yield return _worker.CharacterController.FollowTarget(_target.gameObject.GetComponent<CharacterController>());
            }
            else
            {
                CLevelController.Instance.OnRoadDangerChange.AddListener(OnRoadDangerChange);
                yield return _worker.CharacterController.MoveToPoint(_target.RoadPoint, true);
            }
            // Reached after either movement coroutine has completed.
            _target.OnWorkerArrived(_worker);
        }

        public override void OnStateEnter()
        {
            _worker.SetSpeedMode(WorkerSpeedMode.RUN);
            if (_worker.Config.OrderReceivedSound != null)
            {
                GameController.Instance.GetSoundManager().PlayOneShotSound(_worker.Config.OrderReceivedSound);
            }

            // Removed again in OnStateExit, so a later cancellation no longer reaches a state that
            // has been left.
            _target.CancelInteractionDelegates.Add(OnInteractionCanceled);
        }

        public override void OnStateExit()
        {
            _target.CancelInteractionDelegates.Remove(OnInteractionCanceled);
            CLevelController.Instance.OnRoadDangerChange.RemoveListener(OnRoadDangerChange);
        }

        private void OnInteractionCanceled()
        {
            _worker.ToDefaultState();
        }

        private void OnRoadDangerChange()
        {
            if (_worker == null || _target == null)
            {
                return;
            }

            // Cancels only when a dangerous point lies between the worker's current road point and
            // the target's road point.
            if (CWaypoints.Instance.GetRoadDangerousPoint(_worker.CharacterController.CurrentRoadPoint,
                _target.RoadPoint) != null)
            {
                _target.CancelInteraction();
            }
        }
    }
}
