namespace TellaDor.Services.Replay
{
    /// <summary>The kind of a recorder block in the replay file (stored as a short: keep the values).</summary>
    public enum RecorderID : short
    {
        MULTIPLE_TRANSFORMS = 1
    }
}
