/// <summary>
/// VehicleTextureCreator for WheelsPivotDescriptor, applying its pivots' set Y positions the same
/// way.
/// </summary>
public class WheelPivotCreator : VehicleTextureCreator<WheelsPivotDescriptor>
{
}
