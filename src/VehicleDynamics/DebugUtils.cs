namespace VehicleDynamics
{
    /// <summary>The vehicle dynamics' debugging helpers; AGXWheelSync names it, and uses none.</summary>
    public static class DebugUtils
    {
    }
}
