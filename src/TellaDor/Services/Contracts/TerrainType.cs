/*
 * Enumerates terrain kinds; NONE is the default value, 0.
 */
namespace TellaDor.Services.Contracts
{
    public enum TerrainType
    {
        NONE,
        REGULAR_TERRAIN,
        DEFORMABLE_TERRAIN
    }
}
