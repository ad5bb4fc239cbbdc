using Interactable;
using UnityEngine;

namespace game
{
    // Shows on an altar that it is blocked by a spell, or broken until it is repaired (its state changes again).
    public class AltarIndicator : MonoBehaviour
    {
        public GameObject BlockedIndicator;
        public GameObject BrokenIndicator;

        private void Awake()
        {
            GetComponentInParent<InteractableObject>().StatesApi.OnNewCurrentState.AddListener(_ => BrokenIndicator.SetActive(false));
        }

        public void Block()
        {
            BlockedIndicator.SetActive(true);
        }

        public void Unblock()
        {
            BlockedIndicator.SetActive(false);
        }

        public void Break()
        {
            BrokenIndicator.SetActive(true);
        }
    }
}
