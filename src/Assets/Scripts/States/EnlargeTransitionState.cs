/*
 * Worker state that turns a gremlin big for a fixed time. Tick grows the model's scale from 1 to
 * 1.5 and then starts a separate timer coroutine on the character before returning to the default
 * state. That coroutine sets the big type, shows a 30-second progress bar, and once time is up
 * waits out any work in progress before switching to the dwindle state.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class EnlargeTransitionState : BaseState
    {
        private float _duration = 0.0f;
        private float _passedTime = 0.0f;
        
        /// <summary>
        /// Seconds the worker stays big before shrinking.
        /// </summary>
        private static readonly float EnlargedTime = 30.0f;

        private readonly IWorker _worker;
        
        public EnlargeTransitionState(IWorker worker)
        {
            _worker = worker;
        }
        
        public override IEnumerator Tick()
        {
            _worker.CharacterController.StopMoving();
            GameController.Instance.GetSoundManager().PlayOneShotSound("goblin_enlarge");
            yield return CommonIncludes.UniversalTimeLerp(1.0f, 1.5f, 1.0f,
                v => _worker.CharacterController.Animator.transform.localScale = new Vector3(v, v, v));
            // Runs on the character controller, so the timer keeps going after this state is left.
            _worker.CharacterController.StartCoroutine(EnlargedCoroutine(_worker));
            _worker.ToDefaultState();
        }

        private static IEnumerator EnlargedCoroutine(IWorker worker)
        {
            worker.WorkerType = E_PEOPLE_TYPE.E_GREMLIN_BIG;
            CLevelController.Instance.GetUnitController().OnWorkersCountChange.Invoke();

            var progressBar = worker.CharacterController.GetComponentInChildren<CProgressBar>(true);
            progressBar.gameObject.SetActive(true);
            progressBar.StartFilling(EnlargedTime, 0.0f, () =>
            {
                progressBar.gameObject.SetActive(false);
            });
            yield return new WaitForSeconds(EnlargedTime);
            // A worker still in the working state keeps its size until the job ends.
            while (worker.StateMachine.CurrentState.GetType() == typeof(WorkingState))
            {
                yield return null;
            }
            // A pending trip to work is cancelled so the worker does not arrive while shrinking.
            if (worker.StateMachine.CurrentState.GetType() == typeof(MovingToWorkState))
            {
                worker.CurrentTarget.CancelInteraction();
            }
            worker.StateMachine.SetState(new DwindleTransitionState(worker));
        }
    }
}
