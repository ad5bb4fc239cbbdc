/*
 * Gives every worker from the level's unit controller a shield effect that lasts as long as the
 * owning altar's "cast_duration" state works.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class ShieldSpell : MonoBehaviour
    {
        private InteractableObject _altar;
    
        private void Awake()
        {
            _altar = GetComponent<InteractableObject>();
        }

        public void Activate()
        {
            // The duration is read on each cast, so a changed WorkTime applies to the next cast.
            var duration = _altar.StatesApi.GetStateByName("cast_duration").WorkTime;
            CLevelController.Instance.GetUnitController().GetWorkers().ForEach(w =>
            {
                w.CharacterController.ApplyEffect(new ShieldEffect(w.CharacterController, duration));
            });
        }
    
    }
}
