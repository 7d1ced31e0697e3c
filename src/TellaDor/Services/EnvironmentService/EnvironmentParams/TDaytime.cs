/*
 * Times of day; Morning is 0, the time a fresh environment service starts with.
 */
namespace TellaDor.Services.EnvironmentService.EnvironmentParams
{
    public enum TDaytime
    {
        Morning,
        Noon,
        Evening,
        Night
    }
}
