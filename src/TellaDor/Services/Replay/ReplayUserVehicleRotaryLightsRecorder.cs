/*
 * Records a vehicle's rotary-light state for replay. When the lights controller is ready, the
 * recorder writes the vehicle's instance id, finds the animator and marks itself ready. After
 * that, it samples the animator's "Rotate" bool and writes a one-byte sample only on the first
 * frame or when the value changes.
 */
using System.Linq;
using Preconditions;
using TellaDor.Services.Registry;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayUserVehicleRotaryLightsRecorder : ReplayBaseRecorder
    {
        [Inject] private IVehicleLightsController _vehicleLights;
        private VehicleLightsDescriptor _vehicleLightsDescriptor;
        private Animator _animator;
        private ReplayBoolData data;
        private ReplayBoolData currentData;

        public override RecorderID ID
        {
            get { return RecorderID.USERVEHICLE_ROTARYLIGHTS; }
        }

         
        protected override void Init()
        {
            // Starts not ready, and both snapshots begin as false because no animator is known
            // yet.
            Status = RecordStatus.NotReady;
            _vehicleLightsDescriptor = GetComponent<VehicleLightsDescriptor>();
            data = CurrentStatus();
            currentData = CurrentStatus();

            if (_vehicleLights.IsReady)
            {
                DefaultData();
            }
            else
            {
                // Waits for the lights controller to signal ready; the handler unsubscribes itself
                // so the setup runs once.
                _vehicleLights.OnReady += OnVehicleLightsReady;
            }
        }

        private ReplayBoolData CurrentStatus()
        {
            if (ObjectUtil.IsNull(_animator))
            {
                return new ReplayBoolData(false);
            }

            return new ReplayBoolData(_animator.GetBool("Rotate"));
        }

        private void OnVehicleLightsReady()
        {
            _vehicleLights.OnReady -= OnVehicleLightsReady;
            DefaultData();
        }

        private void DefaultData()
        {
            var vehicleId = _vehicleLightsDescriptor.Vehicle.GetComponent<RegistrableIdentity>().InstanceID;
            // Written directly to Writer; the player's LoadDefaultData reads this int back as the
            // vehicle id.
            Writer.Write(vehicleId);
            _animator = _vehicleLightsDescriptor.Vehicle.gameObject.GetComponentInChildren<Animator>();
            if (ObjectUtil.IsNull(_animator))
            {
                // When no animator is found among the vehicle's children, the one exposed by
                // RotaryLightsAnimationSync is used instead.
                _animator = _vehicleLightsDescriptor.Vehicle.gameObject.GetComponent<RotaryLightsAnimationSync>()
                    .RotaryLightAnimator;
            }

            Status = RecordStatus.Ready;
        }


        /// <summary>
        /// Left empty because the vehicle id is written in DefaultData.
        /// </summary>
        protected override void WriteDefaultData()
        {
            //Es necesario para que la repeticion de la creacion del modulo desde el registro
        }

        protected override void DoRecord()
        {
            // The sample just written becomes the baseline that HasToRecord compares against.
            data = currentData;
            data.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            // Samples the animator on every check, so currentData holds the latest value even when
            // nothing gets written.
            currentData = CurrentStatus();
            return !data.Status.Equals(currentData.Status) || FirstFrame;
        }

        public override bool ShouldAddRecorder()
        {
            // Only objects with a VehicleLightsDescriptor that has at least one rotating light get
            // this recorder.
            return ObjectUtil.IsNotNull(GetComponent<VehicleLightsDescriptor>()) &&
                   GetComponent<VehicleLightsDescriptor>().RotatingLights.Any();
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            // Set after the base defaults, so this value replaces whatever Rate the base assigned.
            Rate = 8;
        }
    }
}
