/*
 * Holds workers captured by goblins and lets the player pay to free them. Capturing shows an icon,
 * raises OnWorkerCaptured and enables interaction. FreeWorkers puts every captured worker into a
 * freed state, hides the icon, disables interaction and clears the list. The current state's price
 * is copied in Start so that it can be restored after it has been emptied.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game {
    public class GoblinBase: MonoBehaviour {
        public GameObject WorkerIcon;
        
        private readonly List<IWorker> _capturedWorkers = new List<IWorker>();
        private IMouseEvents _mouseEvents;
        private Interactable.InteractableObject _interactableObject;
        private ResourceList _freeWorkersPrice;
        
        private void Start() {
            _mouseEvents = GetComponent<IMouseEvents>();
            _interactableObject = GetComponent<InteractableObject>();
            // The copy keeps the original price intact when the state's price is later replaced.
            _freeWorkersPrice = _interactableObject.StatesApi.CurrentStateData.Price.Resources.Copy();
            _mouseEvents.IsInteractionDisabled = true;
        }

        public void FreeWorkers() {
            WorkerIcon.SetActive(false);
            _mouseEvents.IsInteractionDisabled = true;
            _capturedWorkers.ForEach(w => w.StateMachine.SetState(new WorkerFreedFromCaveState(w)));
            // Restores the price copied in Start, undoing the empty price set when no workers were
            // left.
            _interactableObject.StatesApi.CurrentStateData.Price.Resources = _freeWorkersPrice;
            _capturedWorkers.Clear();
        }

        public void AddCapturedWorker(IWorker worker) {
            WorkerIcon.SetActive(true);
            OnWorkerCaptured.Invoke();
            _capturedWorkers.Add(worker);
            _mouseEvents.IsInteractionDisabled = false;
            // When the unit controller reports no E_WORKER workers, the price is set to an empty
            // resource list, so freeing costs nothing.
            if (CLevelController.Instance.GetUnitController().GetWorkers(E_PEOPLE_TYPE.E_WORKER).Count == 0) {
                _interactableObject.StatesApi.CurrentStateData.Price.Resources = new ResourceList();
            }
        }
        
        public UnityEngine.Events.UnityEvent OnWorkerCaptured = new UnityEngine.Events.UnityEvent();
    }
}
