/*
 * Parsed user vehicle settings holding AGX vehicle parameter data in one field.
 */
namespace VehicleDynamics
{
    public class UserVehicleParsedSettings
    {
        public AGXVehicleParametersData AGXVehicleParameters;
    }
}
