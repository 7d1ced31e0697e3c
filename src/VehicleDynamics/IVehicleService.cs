/*
 * Service contract exposing the main vehicle, remote helpers, a vehicle-ready subscription and a
 * spawn-completed event.
 */
using System;
using TellaDor.Vehicles;
using VehicleDatabase;

namespace VehicleDynamics
{
    public interface IVehicleService : TellaDor.Services.IService
    {
        IUserVehicle MainVehicle { get; }
        UserVehicleHelper RemoteStaticInfo { get; }
        IRemoteVehicleHelper RemoteMotorVehicle { get; }
        void SubscribeVehicleReady(Action callback);
        event Action OnCompletedSpawn;
    }
}
