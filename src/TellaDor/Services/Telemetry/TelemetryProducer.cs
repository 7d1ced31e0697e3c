using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using Zenject;

namespace TellaDor.Services.Telemetry
{
    /// <summary>
    /// The simulation seat's vehicle part that publishes what the vehicle's parts compute (digging flags, the load, the
    /// speed, the engine) to the telemetry service each frame; the parts a vehicle lacks publish nothing.
    /// </summary>
    public class TelemetryProducer : BaseVehicleComponent
    {
        [Inject] private TelemetryService _telemetry;

        private DozerBladeController _blade;
        private GraderController _grader;
        private RipperController _ripper;
        private ExcavatorController _excavator;
        private ShovelManager _shovel;
        private BucketManager _bucket;
        private DriveTrainController _driveTrain;

        public override void InjectDependencies(IContainer container)
        {
            _blade = container.GetVehicleComponent<DozerBladeController>();
            _grader = container.GetVehicleComponent<GraderController>();
            _ripper = container.GetVehicleComponent<RipperController>();
            _excavator = container.GetVehicleComponent<ExcavatorController>();
            _shovel = container.GetVehicleComponent<ShovelManager>();
            _bucket = container.GetVehicleComponent<BucketManager>();
            _driveTrain = container.GetVehicleComponent<DriveTrainController>();
        }

        public override void OnUpdate()
        {
            if (_blade != null) Publish(TelemetryId.IsBladeDigging, _blade.IsBladeDigging);
            if (_grader != null) Publish(TelemetryId.IsBladeDigging, _grader.IsBladeDigging);
            if (_ripper != null) Publish(TelemetryId.IsRipperDigging, _ripper.IsRipperDigging);
            if (_excavator != null) Publish(TelemetryId.IsExcavatorDigging, _excavator.IsExcavatorDigging);
            if (_shovel != null) Publish(TelemetryId.IsShovelDigging, _shovel._isDigging);
            if (_bucket != null) _telemetry.SetValue(TelemetryId.MassLoaded, _bucket.GetCurrentLoad());
            if (_driveTrain != null)
            {
                _telemetry.SetValue(TelemetryId.Velocity, _driveTrain.GetCurrentSpeed());
                _telemetry.SetValue(TelemetryId.RPM, _driveTrain.GetRPMCombustionEngineAGX());
                Publish(TelemetryId.MotorStatus, _driveTrain.IsEngineStarted());
            }
        }

        private void Publish(TelemetryId id, bool flag)
        {
            _telemetry.SetValue(id, flag ? 1f : 0f);
        }
    }
}
