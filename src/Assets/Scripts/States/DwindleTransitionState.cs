/*
 * Worker state that ends a big gremlin's enlargement. It stops the worker, plays the dwindle
 * sound, shrinks the model's scale from 1.5 back to 1, and then goes to the default state.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class DwindleTransitionState : BaseState
    {
        private IWorker _worker;
        
        public DwindleTransitionState(IWorker worker)
        {
            _worker = worker;
        }

        public override IEnumerator Tick()
        {
            _worker.CharacterController.StopMoving();
            GameController.Instance.GetSoundManager().PlayOneShotSound("goblin_dwindle");
            yield return CommonIncludes.UniversalTimeLerp(1.5f, 1.0f, 1.0f,
                v => _worker.CharacterController.Animator.transform.localScale = new Vector3(v, v, v));
            _worker.ToDefaultState();
        }

        public override void OnStateExit()
        {
            // The type reverts on exit, whatever the next state is, and listeners on the worker
            // count are told.
            _worker.WorkerType = E_PEOPLE_TYPE.E_GREMLIN;
            CLevelController.Instance.GetUnitController().OnWorkersCountChange.Invoke();
        }
    }
}
