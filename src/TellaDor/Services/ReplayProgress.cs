namespace TellaDor.Services
{
    /// <summary>How far playback is, from 0 to 1.</summary>
    public delegate void ReplayProgress(float normalized);
}
