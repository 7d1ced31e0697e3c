/*
 * Records the state of the particle systems under this object together with the id of the vehicle
 * they belong to. The header needs the vehicle service, so Init marks the recorder NotReady,
 * writes the vehicle id and particle count once the service is ready, and then marks it Ready.
 * Each tick, HasToRecord samples the current state, and DoRecord writes that sample when it
 * differs from the last written one, or on the first frame.
 */
using TellaDor.Services.Registry;
using TellaDor.Services.Replay.DataTypes;
using TellaDor.Utils;
using System.Collections.Generic;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.Descriptors;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayNetSpawnedParticlesRecorder : ReplayBaseRecorder
    {
        public override RecorderID ID => RecorderID.NET_SPAWNED_PARTICLES;

        [Inject]
        private IVehicleService _vehicleService;

        private ReplayMultipleParticleSystemsData _status;
        private ReplayMultipleParticleSystemsData _currentStatus;
        private int _vehicleId;
        private ParticleSystem[] _particles;

        protected override void Init()
        {
            // Stays NotReady until DefaultData has written the header and sets Ready.
            this.Status = RecordStatus.NotReady;
            
            if (_vehicleService.IsServiceReady)
            {
                DefaultData();
                return;
            }

            _vehicleService.OnServiceReady += OnVehicleServiceReady;
        }

        /// <summary>
        /// Unsubscribes first, so the header is written once.
        /// </summary>
        private void OnVehicleServiceReady(IService service)
        {
            _vehicleService.OnServiceReady -= OnVehicleServiceReady;
            DefaultData();
        }

        private void DefaultData()
        {
            // The id comes from the vehicle model when it is the same object as the PIDescriptor
            // holder, and otherwise from the PIDescriptor holder; the player searches graphic
            // vehicles for this id.
            var vehicleModel = _vehicleService.MainVehicle.Model3D;
            var physicsModel = FindObjectOfType<PIDescriptor>().gameObject;

            if (physicsModel == vehicleModel)
            {
                _vehicleId = vehicleModel.GetComponent<RegistrableIdentity>().InstanceID;
            }
            else
            {
                _vehicleId = physicsModel.GetComponent<RegistrableIdentity>().InstanceID;
            }

            _particles = GetComponentsInChildren<ParticleSystem>();
            _status = GetCurrentStatus();

            // Both fields start from the same sample, so HasToRecord sees no change until the
            // particles change.
            _currentStatus = _status;

            // Same order the player reads: the 32-bit id, then the 16-bit count.
            Writer.Write(_vehicleId);
            Writer.Write((short)_particles.Length);

            this.Status = RecordStatus.Ready;
        }

        protected override void WriteDefaultData()
        {
            // we don't want to write default data here
            // as we are having access to graphic vehicle only on init.
        }

        /// <summary>
        /// Writes the sample taken by the preceding HasToRecord call and keeps it as the reference
        /// for the next comparison.
        /// </summary>
        protected override void DoRecord()
        {
            _status = _currentStatus;
            _status.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            _currentStatus = GetCurrentStatus();
            return !_currentStatus.Equals(_status) || FirstFrame;
        }

        public override bool ShouldAddRecorder()
        {
            // A UnityEngine.Object converts to true only when the component exists.
            return GetComponent<NetSpawnedParticlesDescriptor>();
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            this.Rate = 10;
        }

        private ReplayMultipleParticleSystemsData GetCurrentStatus()
        {
            var list = new List<ReplayParticleSystemData>();
            for (var i = 0; i < _particles.Length; ++i)
            {
                // Only the constant field of the start lifetime is read, and activity comes from
                // activeInHierarchy, which is false whenever a parent is inactive.
                list.Add(new ReplayParticleSystemData(_particles[i].emission.enabled,
                                                      _particles[i].main.startLifetime.constant,
                                                      _particles[i].gameObject.activeInHierarchy,
                                                      _particles[i].isPlaying,
                                                      false));
            }

            return new ReplayMultipleParticleSystemsData(list, false);
        }
    }
}
