namespace VehicleDynamics
{
    /// <summary>The session's vehicle as its configuration describes it.</summary>
    public interface IVehicleConfigurationParserService
    {
        MotorVehicleParsedSettings MotorVehicleParsedSettings { get; }
        UserVehicleParsedSettings UserVehicle { get; }
    }
}
