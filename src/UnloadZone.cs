/// <summary>The kind of zone where cargo is unloaded.</summary>
public enum UnloadZone
{
    SandDumper,
    RockDumper,
    Sand,
    Rocks,
    Crusher
}
