/*
 * An enum whose only named value, Replay, equals zero.
 */
namespace TellaDor.Services.Registry
{
    public enum RegistryType
    {
        Replay
    }
}
