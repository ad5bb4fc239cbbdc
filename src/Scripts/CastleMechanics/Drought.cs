/*
 * Lengthens a parent Field's cooldown during drought weather. Start finds the Field, remembers its
 * original cooldown work time, subscribes to weather changes and hides its own object on the first
 * start. When drought begins, the object is shown and its own interactable is reset to init. On
 * any other weather, an active object restores the cooldown, cancels its interaction and hides.
 * Activate sets the cooldown to the original plus CooldownIncreaseTime, and Deactivate sets it
 * back to the original.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class Drought : MonoBehaviour
    {
        public float CooldownIncreaseTime = 10f;

        private Interactable.InteractableObject _field;
        private Interactable.InteractableObject _interactableObject;
        private float _initialCooldownTime;
        private bool _firstStart = true;

        private void Start()
        {
            // The search begins at the parent, so this object's own InteractableObject is never
            // taken as the field.
            _field = transform.parent.GetComponentInParent<InteractableObject>();
            if (_field == null || !_field.gameObject.CompareTag("Field"))
            {
                Debug.LogError("Drought component failed to find parent Field object.");
                return;
            }

            _interactableObject = GetComponent<Interactable.InteractableObject>();
            _initialCooldownTime = _field.StatesApi.GetStateByName("cooldown").WorkTime;
            CLevelController.Instance.WeatherController.OnWeatherChange.AddListener(OnWeatherChange);
            if (_firstStart)
            {
                _firstStart = false;
                gameObject.SetActive(false);
            }
        }

        private void OnWeatherChange(WeatherTypes weatherType)
        {
            if (weatherType == WeatherTypes.DROUGHT)
            {
                gameObject.SetActive(true);
                _interactableObject.StatesApi.SetStateByName("init");
            }
            else
            {
                if (gameObject.activeSelf)
                {
                    Deactivate();
                    _interactableObject.CancelInteraction();
                    gameObject.SetActive(false);
                }
            }
        }

        public void Activate()
        {
            _field.StatesApi.GetStateByName("cooldown").WorkTime = _initialCooldownTime + CooldownIncreaseTime;
        }

        public void Deactivate()
        {
            _field.StatesApi.GetStateByName("cooldown").WorkTime = _initialCooldownTime;
        }
    }
}
