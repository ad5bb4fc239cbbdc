/*
 * Ties a debuff on a building to one weather type. While that weather is active, this object is
 * shown and set to its "init" state. Activate then either stretches the building's work cycle by
 * WorkTimeMultiplier and turns its bar red, or, for BREAK weather, blocks the building. Leaving
 * the weather undoes the effect, cancels the interaction and hides the object. On its first Start
 * the object hides itself and waits for the weather event.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class WeatherBuildingDebuff : MonoBehaviour
    {
        public float WorkTimeMultiplier = 2f;
        public YankeeBuilding TargetBuilding;
    
        [SerializeField] private WeatherTypes _weatherType;

        private InteractableObject _interactableObject;
        private float _buildingInitialCycleLength;
        private bool _firstStart = true;

        private void Start()
        {
            if (TargetBuilding == null)
            {
                Debug.LogError("WeatherBuildingDebuff component TargetBuilding is null.");
                return;
            }

            // The cycle length is captured before any debuff so that Deactivate can restore it
            // exactly.
            _buildingInitialCycleLength = TargetBuilding.WorkCycleLength;
            _interactableObject = GetComponent<InteractableObject>();
            CLevelController.Instance.WeatherController.OnWeatherChange.AddListener(OnWeatherChange);

            // The weather listener added above stays registered after the object is deactivated,
            // which is how OnWeatherChange can bring it back.
            if (_firstStart)
            {
                _firstStart = false;
                _interactableObject.MainImage.DisableRenderers(true);
                gameObject.SetActive(false);
            }
        }

        private void OnWeatherChange(WeatherTypes weatherType)
        {
            if (!gameObject.activeSelf && TargetBuilding.enabled && weatherType == _weatherType)
            {
                gameObject.SetActive(true);
                _interactableObject.StatesApi.SetStateByName("init");
                return;
            }

            if (gameObject.activeSelf && weatherType != _weatherType)
            {
                Deactivate();
                _interactableObject.CancelInteraction();
                gameObject.SetActive(false);
            }
        }

        public void Activate()
        {
            if (_weatherType != WeatherTypes.BREAK)
            {
                // With a multiplier of 2 and an initial cycle of 10 seconds, the building works in
                // 20.
                TargetBuilding.WorkCycleLength = _buildingInitialCycleLength * WorkTimeMultiplier;
                TargetBuilding.GetComponentInChildren<CProgressBar>(true).SetBarColor(Color.red);
                return;
            }

            TargetBuilding.BlockBuilding();
        }

        private void Deactivate()
        {
            if (_weatherType != WeatherTypes.BREAK)
            {
                TargetBuilding.WorkCycleLength = _buildingInitialCycleLength;
                TargetBuilding.GetComponentInChildren<CProgressBar>(true).SetDefaultBarColor();
                return;
            }

            TargetBuilding.FreeBuilding();
        }
    }
}
