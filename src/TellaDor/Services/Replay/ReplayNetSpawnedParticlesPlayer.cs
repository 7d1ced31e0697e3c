/*
 * Replays the state of particle systems that follow a vehicle. LoadData reads a vehicle id and a
 * particle count as the header. It then attaches this object to the matching graphic vehicle,
 * either at once or when the replay service raises its graphic-vehicle event, and loads time and
 * frame pairs until a time of -1. Play applies a frame to the particle systems by index only when
 * it differs from the last applied frame, unless a rewind has set _force.
 */
using System;
using System.IO;
using TellaDor.Services.Registry;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;
using VehicleDynamics.Descriptors;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayNetSpawnedParticlesPlayer : ReplayBasePlayer<ReplayMultipleParticleSystemsData>
    {
        [Inject]
        private ISceneReplayService replayService;

        private ReplayMultipleParticleSystemsData _lastStatus;
        private DustParticleDescriptor _descriptor;
        private ParticleSystem[] _particles;
        /// <summary>
        /// Instance id written by the recorder, matched against each graphic vehicle's
        /// RegistrableIdentity.
        /// </summary>
        private int _vehicleId;
        private int _length;
        /// <summary>
        /// Set by RewindTo, so that the next Play reapplies its frame even when it equals
        /// _lastStatus.
        /// </summary>
        private bool _force;

        public override void InitPlayer()
        {
            _particles = GetComponentsInChildren<ParticleSystem>();
            // Placeholder that the first Play compares against.
            _lastStatus = new ReplayMultipleParticleSystemsData();
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
            // no default data to load
        }

        public override void LoadData(BinaryReader reader, int lastIndex)
        {
            // Header order matches the recorder's DefaultData: a 32-bit vehicle id, then a 16-bit
            // particle count.
            _vehicleId = reader.ReadInt32();
            _length = reader.ReadInt16();

            GraphicVehicleReady();

            for (var time = reader.ReadInt32(); time != -1; time = reader.ReadInt32())
            {
                var data = new ReplayMultipleParticleSystemsData(_length);
                data.Read(reader);
                RecordData.Add(time, data);
            }

            RecordData.FinishTimeline(lastIndex);
        }

        public override void Play(int index)
        {
            var status = RecordData.Get(index);

            // Unchanged frames are skipped unless a rewind asked for a refresh.
            if (status.Equals(_lastStatus) && !_force)
            {
                return;
            }

            _force = false;

            _lastStatus = status;
            PlayParticlesStatus(status);
        }

        public override void RewindTo(int index)
        {
            // Set before calling the base, so the next Play after the rewind applies its frame.
            _force = true;
            base.RewindTo(index);
        }

        protected override void DoDestroy()
        {
            _particles = null;
        }

        /// <summary>
        /// Attaches at once when the replay service already has its graphic vehicles; otherwise
        /// waits for the service event.
        /// </summary>
        private void GraphicVehicleReady()
        {
            if (ObjectUtil.IsNull(replayService.GraphicVehicles))
            {
                replayService.OnGraphicVehicleReplay += OnGraphicVehicleReplay;
                return;
            }

            AttachToGraphicVehicle();
        }

        private void OnGraphicVehicleReplay()
        {
            // Unsubscribes first, so the attachment runs only once.
            replayService.OnGraphicVehicleReplay -= OnGraphicVehicleReplay;

            AttachToGraphicVehicle();
        }

        private void AttachToGraphicVehicle()
        {
            // Finds the graphic vehicle whose RegistrableIdentity InstanceID equals the recorded
            // id; with no match, the object carrying PIDescriptor is used instead.
            var vehicleModel = replayService.GraphicVehicles
                .Find(s => s.GetComponent<RegistrableIdentity>().InstanceID.Equals(_vehicleId));

            if (ObjectUtil.IsNull(vehicleModel))
            {
                vehicleModel = FindObjectOfType<PIDescriptor>().gameObject;
            }

            _descriptor = vehicleModel.GetComponent<DustParticleDescriptor>();

            // Parented to the descriptor's particle pivot with zero local offset and rotation, so
            // the particles follow that pivot.
            transform.parent = _descriptor.particlePivot.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Entry i of the frame drives _particles[i], so the particle systems must be found in the
        /// same order as when recorded, with at least _length of them.
        /// </summary>
        private void PlayParticlesStatus(ReplayMultipleParticleSystemsData status)
        {
            for (int i = 0; i < _length; i++)
            {
                // Unity module structs write through to their particle system, so setting a
                // property on this local copy changes the system.
                var emission = _particles[i].emission;
                
                if (emission.enabled != status.ReplayParticleSystemsData[i].EmissionEnabled)
                {
                    emission.enabled = status.ReplayParticleSystemsData[i].EmissionEnabled;
                }

                var mainModule = _particles[i].main;
                mainModule.startLifetime = status.ReplayParticleSystemsData[i].StartLifeTime;

                // Activation is set before Play or Stop, so Play acts on an object that is already
                // active.
                _particles[i].gameObject.SetActive(status.ReplayParticleSystemsData[i].GoEnabled);
                
                if (status.ReplayParticleSystemsData[i].IsEmitting)
                {
                    _particles[i].Play();
                }
                else
                {
                    _particles[i].Stop();
                }
            }
        }
    }
}
