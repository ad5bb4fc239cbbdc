/*
 * At start, halves the work time of the object's "cooldown" state when the player profile has the
 * negative-effects cooldown bonus active. Objects without that state are left unchanged.
 */
using UnityEngine;
using Common;
using Common.Managers;
using UnityEngine.Events;

namespace game {
	public class NegativeEffect : MonoBehaviour {

        private void Start() {

            // work time cooldown
            IPlayerProfile profile = GameController.Instance.Profile;
            Interactable.StateData state = GetComponent<Interactable.InteractableObject>()?.StatesApi.GetStateByName("cooldown");
            if (profile.IsBonusActive(BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN) && state != null)
                state.WorkTime /= 2;
        }
    }
}
