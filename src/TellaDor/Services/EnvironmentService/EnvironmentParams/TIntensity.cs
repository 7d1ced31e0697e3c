/*
 * Intensity levels; None is 0, the starting value for both intensity and wind intensity.
 */
namespace TellaDor.Services.EnvironmentService.EnvironmentParams
{
    public enum TIntensity
    {
        None,
        Low,
        Medium,
        High
    }
}
