namespace VehicleDynamics
{
    /// <summary>The vehicle's start settings: how full its bucket starts (0 to 1).</summary>
    public class MotorVehicleParsedSettings
    {
        public float loadPercentage;
    }
}
