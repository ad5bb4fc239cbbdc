/*
 * Invokes its own OnEnable events when the level weather switches to TargetWeather and its
 * OnDisable events when the weather switches away, listening to the weather controller from Awake.
 */
using UnityEngine;

namespace game
{
    public class WeatherActivationProcessor : MonoBehaviour
    {
        [SerializeField] private WeatherTypes TargetWeather;
        [SerializeField] private WeatherActivationEvents _activationEvents;

        private WeatherController _weatherController;
        private bool _isWeatherActive;

        private void Awake()
        {
            _weatherController = CLevelController.Instance.WeatherController;
            _weatherController.OnWeatherChange.AddListener(OnWeatherChange);
        }

        private void OnWeatherChange(WeatherTypes weatherType)
        {
            // _isWeatherActive turns repeated reports into single transitions, so the target
            // weather reported twice fires OnEnable once.
            if (weatherType == TargetWeather && !_isWeatherActive)
            {
                _isWeatherActive = true;
                _activationEvents.OnEnable.Invoke();
                return;
            }

            if (_isWeatherActive && weatherType != TargetWeather)
            {
                _isWeatherActive = false;
                _activationEvents.OnDisable.Invoke();
            }
        }
    }
}
