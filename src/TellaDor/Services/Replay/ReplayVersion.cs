/*
 * Numbers replay file formats as 16-bit values, with v0 as 0 and v1 as 1.
 */
namespace TellaDor.Services.Replay
{
    public enum ReplayVersion : short
    {
        v0,
        v1
    }
}
