/*
 * Declares an empty class, so an instance carries nothing but its type.
 */
namespace TellaDor.Services.Replay
{
    public class PlayReplaySignal
    {
    }
}
