/*
 * Declares WeatherTypes, NONE plus seven weather kinds, numbered 0 to 7.
 */
namespace game
{
    public enum WeatherTypes
    {
        NONE,
        DAY,
        NIGHT,
        DUST,
        DROUGHT,
        SNOW,
        BREAK,
        MOON
    }
}
