/*
 * Modifiers that can be switched on or off; SceneEnvironmentService keeps one flag for each.
 */
namespace TellaDor.Services.EnvironmentService.EnvironmentParams
{
    public enum TModifier
    {
        Dust,
        Lightning
    }
}
