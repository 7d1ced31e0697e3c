/*
 * Declares an empty class, so an instance carries nothing beyond its type.
 */
namespace TellaDor.Services.Replay
{
    public class PauseReplaySignal
    {
    }
}
