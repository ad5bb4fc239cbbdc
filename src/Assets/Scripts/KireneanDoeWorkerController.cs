 /*
  * A worker controller for the doe's interactable. When a worker arrives, the worker is set to
  * work and, at the same time, the doe is switched into KireneanDoeAttackedState. Whenever the
  * interactable reaches a new current state, the doe is sent to KireneanDoeMoveBackState.
  */
 using Interactable;
 using UnityEngine;
 using UnityEngine.Events;
 using WorkerController = Interactable.WorkerController;

 namespace game {
    public class KireneanDoeWorkerController : WorkerController {
        private KireneanDoe _doe;

        private void Start() {
            _doe = GetComponent<KireneanDoe>();
            // The StateInfo argument is ignored: every new current state sends the doe back,
            // whatever the state is.
            Self.StatesApi.OnNewCurrentState.AddListener(stateInfo => { _doe.StateMachine.SetState(new KireneanDoeMoveBackState(_doe)); });
        }

        protected override void OnWorkerArrived(IWorker worker) {
            // The target flag is cleared before work starts, since a worker is now on site.
            IsWorkTarget = false;

            Workers.Add(worker);
            worker.StateMachine.SetState(new WorkingState(worker, Self));

            _doe.StateMachine.SetState(new KireneanDoeAttackedState(_doe, worker));
            // The coroutine handle is kept in WorkCoroutine so that the base controller can refer
            // to it later.
            WorkCoroutine = StartCoroutine(WorkInProgress());
        }
    }
}
