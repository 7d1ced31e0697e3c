namespace VehicleDynamics
{
    /// <summary>The instructor seat's graphic copy of the trainee's vehicle.</summary>
    public interface IRemoteVehicleHelper
    {
        MotorVehicle GraphicVehicle { get; }
        T GetComponentInGraphicVehicle<T>();
    }
}
