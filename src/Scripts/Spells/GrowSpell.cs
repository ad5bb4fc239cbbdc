/*
 * Starts the manual time state on every object tagged Tree when cast.
 */
using Interactable;
using System.Linq;
using UnityEngine;
namespace game
{
    public class GrowSpell : MonoBehaviour
    {
        public void Cast()
        {
            var objs = GameObject.FindGameObjectsWithTag("Tree").Select(t => t.GetComponent<InteractableObject>()).ToList();
            objs.ForEach(obj => obj.ActivateManualTimeState());
        }
    }
}
