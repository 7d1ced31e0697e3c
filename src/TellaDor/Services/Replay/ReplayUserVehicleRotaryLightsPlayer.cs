/*
 * Plays back a vehicle's rotary-light state during replay. The default data holds only the
 * vehicle's instance id. On the first Play, the player moves its light objects into that vehicle's
 * light containers and finds the vehicle's animator. After that, each frame copies the recorded
 * flag into the animator's "Rotate" bool.
 */
using System.IO;
using Preconditions;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayUserVehicleRotaryLightsPlayer : ReplayBasePlayer<ReplayBoolData>
    {
        [Inject]
        private ISceneReplayService replayService;

        private VehicleLightsDescriptor vehicleLightsDescriptor;
        private int vehicleId;
        private bool placedLights = false;
        private Animator _animator;
        private GameObject vehicle;

        public override void InitPlayer()
        {
            vehicleLightsDescriptor = GetComponent<VehicleLightsDescriptor>();
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
            // Reads the single int that the recorder writes as default data, which is the
            // vehicle's instance id.
            vehicleId = reader.ReadInt32();
        }

        protected override void DoDestroy()
        {
        }

        public override void Play(int index)
        {
            // Reparenting happens once. The flag is set at the start of PositioningRotaryLights,
            // so the work does not repeat even when the vehicle has no container descriptor.
            if (!placedLights)
            {
                PositioningRotaryLights();
            }

            // The vehicle and its animator are resolved on the first Play and then reused.
            // GetReplayObjectById throws for an unknown id.
            if (ObjectUtil.IsNull(vehicle))
            {
                vehicle = replayService.GetReplayObjectById(vehicleId);
                _animator = vehicle.GetComponentInChildren<Animator>();
            }

            var currentStatus = RecordData.Get(index);

            // Without an animator, the recorded flag is read but not applied.
            if (_animator != null)
            {
                SetLocalAnimator(_animator.GetLayerIndex("RotativeLight"), currentStatus);
            }
            
        }

        private void SetLocalAnimator(int layer, ReplayBoolData currentStatus)
        {
            _animator.SetBool("Rotate", currentStatus.Status);
        }

        private void PositioningRotaryLights()
        {
            placedLights = true;
            var lightContainerDescriptor = replayService.GetReplayObjectById(vehicleId)
                .GetComponent<SelectionRotatingLightContainerDescriptor>();
            if (ObjectUtil.IsNotNull(lightContainerDescriptor))
            {
                // Runs over the containers and indexes RotatingLights by the same position, so
                // light i goes into container i. RotatingLights therefore needs at least as many
                // entries as there are containers.
                for (int i = 0; i < lightContainerDescriptor.selectionRotatingLightContainers.Count; i++)
                {
                    vehicleLightsDescriptor.RotatingLights[i].transform.SetParent(lightContainerDescriptor
                        .selectionRotatingLightContainers[i]);
                    // Resetting the local position and rotation places each light exactly at its
                    // container's origin.
                    vehicleLightsDescriptor.RotatingLights[i].transform.localPosition = Vector3.zero;
                    vehicleLightsDescriptor.RotatingLights[i].transform.localRotation = Quaternion.identity;
                }
            }
        }
    }
}
