/// <summary>
/// Texture descriptor type for plates, adding nothing of its own.
/// </summary>
public class PlateDescriptor : VehicleTextureDescriptor
{
}
