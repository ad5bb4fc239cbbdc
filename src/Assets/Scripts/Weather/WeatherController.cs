/*
 * Cycles the level weather through the list from the level config and announces each change
 * through OnWeatherChange and the weather's own enable and disable events. On level start an empty
 * list does nothing, and a single entry is set once. With more entries, a coroutine holds each
 * weather for WeatherCycleLength seconds and then moves to the next, wrapping to the first.
 * SetDayWeather switches to a fixed DAY weather outside that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    [Serializable]
    public class WeatherData
    {
        public WeatherTypes Type;
        /// <summary>
        /// Seconds the weather stays active before the cycle moves on.
        /// </summary>
        public int WeatherCycleLength = 60;
        public WeatherActivationEvents ActivationEvents;
    }

    [Serializable]
    public class WeatherActivationEvents
    {
        public UnityEvent OnEnable = new UnityEvent();
        public UnityEvent OnDisable = new UnityEvent();
    }

    public class WeatherChangeEvent : UnityEvent<WeatherTypes>
    {
    }

    public class WeatherController : MonoBehaviour
    {
        public readonly WeatherChangeEvent OnWeatherChange = new WeatherChangeEvent();
        
        private readonly List<WeatherData> _weathers = new List<WeatherData>();

        /// <summary>
        /// NONE until a weather has been set.
        /// </summary>
        public WeatherTypes ActiveWeather => _activeWeather?.Type ?? WeatherTypes.NONE;
        public float ActiveWeatherNormalizedTime
        {
            get
            {
                // With one or no weathers there is no cycle, so progress reads as complete. For a
                // 60-second weather that is 15 seconds in, it returns 0.25.
                if (_weathers.Count > 1)
                {
                    return _currentWeatherActiveTime / _weathers[_currentWeatherIndex].WeatherCycleLength;
                }

                return 1;
            }
        }

        private WeatherData _activeWeather;
        private CLevelController _levelController;
        private CLevelConfig _levelConfig;
        private Coroutine _weatherCoroutine;

        public void SetDayWeather()
        {
            var daylight = new WeatherData()
            {
                Type = WeatherTypes.DAY, WeatherCycleLength = 99999, ActivationEvents = new WeatherActivationEvents()
            };

            SetWeather(daylight);
        }

        private int _currentWeatherIndex;
        private float _currentWeatherActiveTime;

        void SetWeather(WeatherData weatherData)
        {
            // The outgoing weather's OnDisable runs before the new one is announced. Setting the
            // same weather again skips OnDisable but still repeats OnWeatherChange and OnEnable.
            if (_activeWeather != null && _activeWeather != weatherData)
            {
                _activeWeather.ActivationEvents.OnDisable.Invoke();
            }
            _activeWeather = weatherData;
            OnWeatherChange.Invoke(ActiveWeather);
            weatherData.ActivationEvents.OnEnable.Invoke();
        }

        private void Awake()
        {
            _levelController = CLevelController.Instance;
            _levelConfig = _levelController.GetLevelConfig();
            _weathers.AddRange(_levelConfig.WeatherCycles);

            _levelController.OnLevelStarted.AddListener(OnLevelStarted);
        }

        private IEnumerator WeatherCoroutine()
        {
            while (true)
            {
                // Wraps after the last weather so the list repeats without end.
                if (_currentWeatherIndex >= _weathers.Count)
                {
                    _currentWeatherIndex = 0;
                }

                _currentWeatherActiveTime = 0;
                var newWeather = _weathers[_currentWeatherIndex];
                SetWeather(newWeather);

                // Time is counted per frame, so a weather lasts at least its cycle length and ends
                // on the first frame past it.
                while (_currentWeatherActiveTime < newWeather.WeatherCycleLength)
                {
                    _currentWeatherActiveTime += Time.deltaTime;
                    yield return null;
                }

                _currentWeatherIndex++;
            }
        }

        private void OnLevelStarted()
        {
            switch (_weathers.Count)
            {
                case 0:
                    break;
                case 1:
                    SetWeather(_weathers[_currentWeatherIndex]);
                    break;
                default:
                    StartCoroutine(WeatherCoroutine());
                    break;
            }
        }
    }
}
