/*
 * Parsed motor vehicle settings holding one public load percentage field.
 */
namespace VehicleDynamics
{
    public class MotorVehicleParsedSettings
    {
        public float loadPercentage;
    }
}
