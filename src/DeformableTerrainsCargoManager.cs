/// <summary>
/// An empty interface; it declares no members for implementers.
/// </summary>
public interface DeformableTerrainsCargoManager
{
}
