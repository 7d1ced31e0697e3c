/// <summary>A vehicle part that unloads cargo onto the terrain.</summary>
public interface DeformableTerrainsCargoManager
{
    bool IsUnloading { get; }
    bool IsInRightZone();
    bool IsUnloadingAtSafeHeight();
}
