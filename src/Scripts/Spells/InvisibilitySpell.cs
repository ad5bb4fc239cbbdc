/*
 * Makes all workers of the worker type invisible for as long as the altar's cast_duration state
 * lasts, applying a separate effect to each worker's character controller.
 */
using Interactable;
using UnityEngine;
namespace game
{
    public class InvisibilitySpell : MonoBehaviour
    {
        private InteractableObject _altar;

        private void Awake()
        {
            _altar = GetComponent<InteractableObject>();
        }
        
        public void Activate()
        {
            float duration = _altar.StatesApi.GetStateByName("cast_duration").WorkTime;
            CLevelController.Instance.GetUnitController().GetWorkers(E_PEOPLE_TYPE.E_WORKER)
                .ForEach(w => w.CharacterController
                    .ApplyEffect(new InvisibilityEffect(w.CharacterController, duration)));
        }
    }
}
