/*
 * Sends one worker at a time into a building and keeps him there. The interaction handler marks
 * the building as a work target and registers it with the game's worker interface; when the worker
 * arrives he is switched to BuildingWorkingState and the started event fires. A left click while
 * he is inside, or a right click, cancels it: the target is removed and, if a worker is inside, he
 * stops and the stopped event fires.
 */
using UnityEngine.Events;

namespace game
{
    // A building a worker goes into and works in until he is called off by a second click or a right click.
    public class BuildingWorkerController : Interactable.WorkerController
    {
        public UnityEvent OnBuildingWorkStarted = new UnityEvent();
        public UnityEvent OnBuildingWorkStopped = new UnityEvent();

        /// <summary>
        /// Set only while a worker is inside; it blocks any further interaction.
        /// </summary>
        private IWorker _worker;

        protected override void OnWorkerArrived(IWorker worker)
        {
            // The target flag is cleared because the worker has already arrived.
            IsWorkTarget = false;
            _worker = worker;
            _worker.StateMachine.SetState(new BuildingWorkingState(worker));
            OnBuildingWorkStarted.Invoke();
        }

        protected override void CancelInteraction()
        {
            IsWorkTarget = false;
            Self.GetGameWorkersInterface().RemoveWorkerTarget(Self);
            // When the call comes before any worker has arrived, only the target is dropped and no
            // stopped event fires.
            if (_worker == null)
                return;
            _worker.StopWorking();
            _worker = null;
            OnBuildingWorkStopped.Invoke();
        }

        protected override bool IsInteractionAllowed()
        {
            // Allowed only with no worker on the way and none inside.
            return !IsWorkTarget && _worker == null && WorkerCanCame();
        }

        protected override bool IsBubbleAllowed()
        {
            return !IsWorkTarget;
        }

        protected override void InitListeners()
        {
            Self.MouseEvents.OnMouseLeftDownInteraction.AddListener(() =>
            {
                if (_worker != null)
                    CancelInteraction();
            });
            Self.HandleInteractionDelegates.Add(() =>
            {
                IsWorkTarget = true;
                Self.GetGameWorkersInterface().AddWorkerTarget(Self);
            });
            Self.MouseEvents.OnMouseRightDownInteraction.AddListener(Self.CancelInteraction);
            InitCheckMarker();
        }

        protected override void AddBubbleInfo(BubbleInfo info)
        {
            info.Title = _worker != null ? "stop_working" : "add_worker";
        }
    }
}
