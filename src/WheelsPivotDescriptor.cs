/// <summary>A vehicle's wheel pivots.</summary>
public class WheelsPivotDescriptor : VehicleTextureDescriptor
{
}
