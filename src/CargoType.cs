/// <summary>
/// Enum with two cargo kinds, SAND and ROCK.
/// </summary>
public enum CargoType
{
    SAND,
    ROCK
}
