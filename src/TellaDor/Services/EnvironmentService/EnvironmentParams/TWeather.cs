/*
 * Weather states; Clear is 0, the weather a fresh environment service starts with.
 */
namespace TellaDor.Services.EnvironmentService.EnvironmentParams
{
    public enum TWeather
    {
        Clear,
        Cloudy,
        Rain,
        Fog
    }
}
