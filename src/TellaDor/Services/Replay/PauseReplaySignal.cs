namespace TellaDor.Services.Replay
{
    /// <summary>Fired when replay playback pauses or stops.</summary>
    public class PauseReplaySignal
    {
    }
}
