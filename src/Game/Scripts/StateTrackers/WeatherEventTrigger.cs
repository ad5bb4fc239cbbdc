namespace game
{
    /// <summary>
    /// Fires once the weather controller reports a change to the chosen WeatherType. Other weather
    /// changes are ignored.
    /// </summary>
    public class WeatherEventTrigger : GameEventTrigger
    {
        public WeatherTypes WeatherType;

        public override void Init()
        {
            CLevelController.Instance.WeatherController.OnWeatherChange.AddListener(weatherType =>
            {
                if (weatherType == WeatherType)
                {
                    Trigger();
                }
            });
        }
    }
}
