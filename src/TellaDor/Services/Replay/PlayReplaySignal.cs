namespace TellaDor.Services.Replay
{
    /// <summary>Fired when replay playback starts or resumes.</summary>
    public class PlayReplaySignal
    {
    }
}
