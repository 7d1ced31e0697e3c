/*
 * Wind directions; North is 0, the direction a fresh environment service starts with.
 */
namespace TellaDor.Services.EnvironmentService.EnvironmentParams
{
    public enum TDirection
    {
        North,
        East,
        South,
        West
    }
}
