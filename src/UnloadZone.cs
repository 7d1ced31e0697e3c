/// <summary>
/// Names five unloading zones; because no values are given, they are numbered 0 to 4 in declaration
/// order.
/// </summary>
public enum UnloadZone
{
    SandDumper,
    RockDumper,
    Sand,
    Rocks,
    Crusher
}
