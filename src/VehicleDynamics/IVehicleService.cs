using System;
using TellaDor.Vehicles;

namespace VehicleDynamics
{
    public interface IVehicleService
    {
        IUserVehicle MainVehicle { get; }
        void SubscribeVehicleReady(Action callback);
        event Action OnCompletedSpawn;
    }
}
