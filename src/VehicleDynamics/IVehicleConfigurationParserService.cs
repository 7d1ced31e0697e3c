/*
 * Read-only access to parsed motor vehicle settings and parsed user vehicle settings.
 */
namespace VehicleDynamics
{
    public interface IVehicleConfigurationParserService
    {
        MotorVehicleParsedSettings MotorVehicleParsedSettings { get; }
        UserVehicleParsedSettings UserVehicle { get; }
    }
}
