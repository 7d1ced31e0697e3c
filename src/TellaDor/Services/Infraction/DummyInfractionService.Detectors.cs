/*
 * Zenject calls Initialize, which only subscribes; the detectors are set up later, when the
 * vehicle service reports the vehicle ready.
 */
using UnityEngine;
using VehicleDynamics;
using Zenject;

namespace TellaDor.Services.Infraction
{
    /// <summary>Starts the scene's infraction detectors once the main vehicle is there.</summary>
    public partial class DummyInfractionService : IInitializable
    {
        [Inject] private IVehicleService _vehicleService;

        public void Initialize()
        {
            _vehicleService.SubscribeVehicleReady(InitDetectors);
        }

        private void InitDetectors()
        {
            // FindObjectsOfType skips inactive GameObjects, so detectors on objects inactive at
            // that moment are not initialized here.
            foreach (InfractionMonobehaviour detector in Object.FindObjectsOfType<InfractionMonobehaviour>())
            {
                detector.Init();
            }
        }
    }
}
