/*
 * Vehicle component that, on every update, reads the state of whichever machine parts the vehicle
 * has and writes it into the shared TelemetryService as floats. InjectDependencies must run first:
 * it looks up each part in the vehicle container. OnUpdate treats any field left null as an absent
 * part, and for an absent part it writes nothing under that part's telemetry ids, so the ids keep
 * whatever was last stored. Boolean states go through Publish, which stores 1 or 0.
 */
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.Common.Interfaces;
using VehicleDynamics.ComponentBasedModel;
using Zenject;

namespace TellaDor.Services.Telemetry
{
    public class TelemetryProducer : BaseVehicleComponent
    {
        [Inject] private TelemetryService _telemetry;

        private DozerBladeController _blade;
        private GraderController _grader;
        private RipperController _ripper;
        private ExcavatorController _excavator;
        private ShovelManager _shovel;
        private BucketManager _bucket;
        private BladeMassDetector _bladeMass;
        private DriveTrainController _driveTrain;
        private IThrotle _throttle;
        private IXEBrakes _brakes;
        private IGearbox _gearbox;
        private XEGearBox _xeGearBox;
        private IGearboxExtended _gearShift;
        private IRetarder _retarder;

        /// <summary>
        /// One lookup per field. A machine without a given part leaves that field null, which is
        /// why every use in OnUpdate is guarded.
        /// </summary>
        public override void InjectDependencies(IContainer container)
        {
            _blade = container.GetVehicleComponent<DozerBladeController>();
            _grader = container.GetVehicleComponent<GraderController>();
            _ripper = container.GetVehicleComponent<RipperController>();
            _excavator = container.GetVehicleComponent<ExcavatorController>();
            _shovel = container.GetVehicleComponent<ShovelManager>();
            _bucket = container.GetVehicleComponent<BucketManager>();
            _bladeMass = container.GetVehicleComponent<BladeMassDetector>();
            _driveTrain = container.GetVehicleComponent<DriveTrainController>();
            _throttle = container.GetVehicleComponent<IThrotle>();
            _brakes = container.GetVehicleComponent<IXEBrakes>();
            _gearbox = container.GetVehicleComponent<IGearbox>();
            _xeGearBox = container.GetVehicleComponent<XEGearBox>();
            _gearShift = container.GetVehicleComponent<IGearboxExtended>();
            _retarder = container.GetVehicleComponent<IRetarder>();
        }

        public override void OnUpdate()
        {
            if (_blade != null) Publish(TelemetryId.IsBladeDigging, _blade.IsBladeDigging);
            // The blade and the grader both write IsBladeDigging. On a vehicle that had both, the
            // grader's value is written second, so it is the one left for this frame.
            if (_grader != null) Publish(TelemetryId.IsBladeDigging, _grader.IsBladeDigging);
            if (_ripper != null) Publish(TelemetryId.IsRipperDigging, _ripper.IsRipperDigging);
            if (_excavator != null) Publish(TelemetryId.IsExcavatorDigging, _excavator.IsExcavatorDigging);
            if (_shovel != null) Publish(TelemetryId.IsShovelDigging, _shovel._isDigging);
            // MassLoaded comes from the bucket whenever there is one; the blade mass detector is
            // only read when there is no bucket.
            if (_bucket != null) _telemetry.SetValue(TelemetryId.MassLoaded, _bucket.GetCurrentLoad());
            else if (_bladeMass != null) _telemetry.SetValue(TelemetryId.MassLoaded, _bladeMass.GetMass());
            if (_driveTrain != null)
            {
                _telemetry.SetValue(TelemetryId.Velocity, _driveTrain.GetCurrentSpeed());
                _telemetry.SetValue(TelemetryId.RPM, _driveTrain.GetRPMCombustionEngineAGX());
                Publish(TelemetryId.MotorStatus, _driveTrain.IsEngineStarted());
                // IgnitionKey uses 1 and -1 instead of Publish's 1 and 0. A stopped engine
                // therefore reads -1 here but 0 under MotorStatus.
                _telemetry.SetValue(TelemetryId.IgnitionKey, _driveTrain.IsEngineStarted() ? 1 : -1);
            }
            if (_throttle != null) _telemetry.SetValue(TelemetryId.GasPedal, _throttle.NormalizedThrotle);
            if (_brakes != null)
            {
                _telemetry.SetValue(TelemetryId.BrakePedal, _brakes.NormalizedBrake);
                Publish(TelemetryId.EmergencyBrake, _brakes.ParkingBrake);
            }
            if (_gearbox != null)
            {
                // Written as 1 whenever an IGearbox exists; this method never writes 0 for
                // IsAutomatic.
                Publish(TelemetryId.IsAutomatic, true);
                // The enum is cast to int in its declared order: P gives 0, R 1, N 2, D 3, D1 4
                // and D2 5.
                _telemetry.SetValue(TelemetryId.AutomaticGear, (int)_gearbox.GetAutomaticMode());
            }
            if (_xeGearBox != null) _telemetry.SetValue(TelemetryId.XEGear, _xeGearBox.XEGear);
            if (_gearShift != null) _telemetry.SetValue(TelemetryId.GearShift, _gearShift.Gear());
            // Nothing is written for Retarder until the retarder reports settings, so before then
            // the id keeps any earlier value or stays absent.
            if (_retarder != null && _retarder.HasSettings) _telemetry.SetValue(TelemetryId.Retarder, _retarder.MaxTorque);
        }

        /// <summary>
        /// Stores true as 1f and false as 0f, which is how readers of TelemetryService get flags
        /// back.
        /// </summary>
        private void Publish(TelemetryId id, bool state)
        {
            _telemetry.SetValue(id, state ? 1f : 0f);
        }
    }
}
