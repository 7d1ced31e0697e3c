namespace VehicleDynamics
{
    /// <summary>The vehicle kind's settings: its AGX parameters, or null.</summary>
    public class UserVehicleParsedSettings
    {
        public AGXVehicleParametersData AGXVehicleParameters;
    }
}
