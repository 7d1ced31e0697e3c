/// <summary>
/// VehicleTextureDescriptor subtype for wheel pivots, adding no members of its own.
/// </summary>
public class WheelsPivotDescriptor : VehicleTextureDescriptor
{
}
