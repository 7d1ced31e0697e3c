using VehicleDynamics.ComponentBasedModel;

namespace TellaDor.Vehicles
{
    /// <summary>A vehicle that a user drives; IVehicleService.MainVehicle is the trainee's.</summary>
    public interface IUserVehicle
    {
        ConfigurableVehicle Dynamics { get; }
    }
}
