/*
 * Temporarily speeds up all fields. On activation it unblocks blocked fields, shortens their
 * cooldown state and shows their leaf visuals. It then waits the altar's cast_duration work time
 * and reverses the change on the same fields.
 */
using System.Collections;
using System.Linq;
using Interactable;
using UnityEngine;
namespace game
{
    public class DecreaseCooldownSpell : MonoBehaviour
    {
        public float CooldownDecreaseTime = 8f;
        
        private InteractableObject _altar;

        private void Awake()
        {
            _altar = GetComponent<InteractableObject>();
        }

        public void Activate() => StartCoroutine(SpellCoroutine());

        private IEnumerator SpellCoroutine()
        {
            // Read once when the cast starts; later edits to that state do not change this cast's
            // length.
            float duration = _altar.StatesApi.GetStateByName("cast_duration").WorkTime;
            
            var targetObjects = GameObject.FindGameObjectsWithTag("Field");
            // The fields found now are the ones restored later, so objects tagged Field after the
            // cast starts are left as they are.
            var fieldsIO = targetObjects.Select(t => t.GetComponent<InteractableObject>()).ToList();
            fieldsIO.ForEach(o =>
            {
                if (o.StatesApi.CurrentStateData.StateName == "blocked") o.StatesApi.ResetMe();
                // Paired with the +CooldownDecreaseTime call below. Example with 8 seconds: the
                // cooldown is changed by -8 now and by +8 after the wait.
                o.StatesApi.ChangeStateDuration("cooldown", -CooldownDecreaseTime);
                o.transform.Find("leafs")?.gameObject.SetActive(true);
            });

            yield return new WaitForSeconds(duration);
            
            fieldsIO.ForEach(o =>
            {
                o.StatesApi.ChangeStateDuration("cooldown", CooldownDecreaseTime);
                o.transform.Find("leafs")?.gameObject.SetActive(false);
            });
        }
    }
}
