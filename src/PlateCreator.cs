/// <summary>
/// Texture creator specialised for plate descriptors, adding nothing of its own.
/// </summary>
public class PlateCreator : VehicleTextureCreator<PlateDescriptor>
{
}
