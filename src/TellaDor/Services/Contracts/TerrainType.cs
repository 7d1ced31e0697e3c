namespace TellaDor.Services.Contracts
{
    /// <summary>The kind of ground a detector touches.</summary>
    public enum TerrainType
    {
        NONE,
        REGULAR_TERRAIN,
        DEFORMABLE_TERRAIN
    }
}
