/*
 * Breaks every object tagged Stone at once: each one stops its current interaction, stops
 * accepting input, gets a dust effect and is jumped to its last state.
 */
using Interactable;
using System.Linq;
using UnityEngine;
namespace game
{
    public class BreakStonesSpell : MonoBehaviour
    {
        public GameObject DustPrefab;
        public void Activate()
        {
            var resObjects = GameObject.FindGameObjectsWithTag("Stone").Select(obj => obj.GetComponent<InteractableObject>()).ToList();
            foreach (var stone in resObjects)
            {
                stone.CancelInteraction();
                stone.MouseEvents.IsInteractionDisabled = true;

                GameObject dust = Instantiate(DustPrefab);

                var pos = stone.transform.position;
                pos.z--;
                dust.transform.position = pos;

                // Jumps to the last state index, then pushes a large amount of progress so that
                // transition is driven to its end at once.
                stone.StatesApi.ForwardToState(stone.StatesApi.StatesCount - 1);
                stone.StatesApi.AddCurrentTransitionProgress(1000);
            }
        }
    }
}
