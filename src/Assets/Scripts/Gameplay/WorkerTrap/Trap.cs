/*
 * Traps the first worker that comes within ActiveRadius. Until triggered it checks the zone each
 * frame; it then activates the trap's interactable and puts that worker into a trapped state bound
 * to it. Each instance fires only once.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class Trap : MonoBehaviour
    {
        public float ActiveRadius = 0.5f;
        [SerializeField] private InteractableObject TrapInteractable;
        [SerializeField] private SpriteRenderer _radarImage;

        private bool _isTrappedTriggered;
    
        private void OnValidate()
        {
            if (_radarImage?.sprite == null)
                return;
        
            _radarImage.transform.localScale = new Vector3(
                (2 * ActiveRadius) / _radarImage.sprite.bounds.size.x,
                (2 * ActiveRadius) / _radarImage.sprite.bounds.size.y,
                1f);
        }

        private void Update()
        {
            if (_isTrappedTriggered)
                return;

            var workers = CLevelController.Instance.GetUnitController().GetWorkersInZone(transform.position, ActiveRadius);
            // When several workers are in range, only the first one in the returned list is
            // caught.
            if (workers.Count > 0)
            {
                TriggerTrap(workers[0]);
            }
        }

        private void TriggerTrap(IWorker worker)
        {
            _isTrappedTriggered = true;
            TrapInteractable.gameObject.SetActive(true);
            worker.StateMachine.SetState(new WorkerTrappedState(worker, TrapInteractable));
        }
    }
}
