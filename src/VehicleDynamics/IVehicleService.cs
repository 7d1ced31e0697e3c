using System;
using TellaDor.Vehicles;
using VehicleDatabase;

namespace VehicleDynamics
{
    /// <summary>The session's vehicles; ready once the main vehicle is there.</summary>
    public interface IVehicleService : TellaDor.Services.IService
    {
        IUserVehicle MainVehicle { get; }
        /// <summary>What the HUD shows of the main vehicle's kind (its helper), or null.</summary>
        UserVehicleHelper RemoteStaticInfo { get; }
        /// <summary>In the instructor seat, the graphic copy of the trainee's vehicle, or null.</summary>
        IRemoteVehicleHelper RemoteMotorVehicle { get; }
        void SubscribeVehicleReady(Action callback);
        event Action OnCompletedSpawn;
    }
}
