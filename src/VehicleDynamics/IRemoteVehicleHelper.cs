/*
 * Gives the remote graphic motor vehicle and a typed component lookup within it.
 */
namespace VehicleDynamics
{
    public interface IRemoteVehicleHelper
    {
        MotorVehicle GraphicVehicle { get; }
        T GetComponentInGraphicVehicle<T>();
    }
}
