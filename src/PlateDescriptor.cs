/// <summary>A vehicle's plates.</summary>
public class PlateDescriptor : VehicleTextureDescriptor
{
}
