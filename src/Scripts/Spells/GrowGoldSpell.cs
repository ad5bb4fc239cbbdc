/*
 * Sends each GrowGold-tagged object whose current transition is idle to its grow state and starts
 * its manual time state; objects that are mid-transition are left alone.
 */
using Interactable;
using System.Linq;
using UnityEngine;
namespace game
{
    public class GrowGoldSpell : MonoBehaviour
    {
        public void Cast()
        {
            var objs = GameObject.FindGameObjectsWithTag("GrowGold").Select(obj => obj.GetComponent<InteractableObject>()).ToList();
            objs.ForEach(obj =>
            {
                if (!obj.CurrentStateData.Transition.InProgress)
                {
                    obj.StatesApi.ForwardToState("grow");
                    obj.ActivateManualTimeState();
                }
            });
        }
    }
}
