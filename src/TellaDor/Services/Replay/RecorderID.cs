namespace TellaDor.Services.Replay
{
    /// <summary>The kind of a recorder block in the replay file (stored as a short: keep the values).</summary>
    public enum RecorderID : short
    {
        MULTIPLE_TRANSFORMS = 1,
        CAMERAPIVOT = 2,
        CIRCUIT_LINE = 3,
        CONNECTED_STATUS = 4,
        CYCLIST_ANIMATION = 5,
        DEFORMABLE_TERRAIN_AGX = 6,
        DEF_TERRAIN_PARTICLES = 7,
        DEFORMABLEMESH = 8,
        DOLLY_TRANSFORMS = 9,
        DUMPER_BUCKET_TRANSFORM = 10,
        DUMPER_BUCKET_LOAD = 11,
        DUMPER_TRANSFORMS = 12,
        ENVIRONMENT = 13,
        EXCAVATOR_LOADER_TRANSFORMS = 14,
        MULTIPLE_PLATE = 15,
        MULTIPLE_WHEELS = 16,
        NET_SPAWNED_PARTICLES = 17,
        OFFSET_TEXTURE = 18,
        OPTIONAL_CARGO_PIECES = 19,
        PARTICLE_SHAPE_SYSTEM = 20,
        USERVEHICLE_ROTARYLIGHTS = 21,
        BACKHOE_LOADER_TRANSFORMS = 22
    }
}
