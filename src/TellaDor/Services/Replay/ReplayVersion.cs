namespace TellaDor.Services.Replay
{
    /// <summary>v0: fixed replay step; v1: each frame's real duration is stored too.</summary>
    public enum ReplayVersion : short
    {
        v0,
        v1
    }
}
