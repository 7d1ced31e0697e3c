using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.Sensor
{
    /// <summary>The vehicle's sensors: its speed, as the drive train measures it.</summary>
    public class SensorControllerComponent : BaseVehicleComponent
    {
        private DriveTrainController _driveTrain;

        public float SpeedInKmPerHour
        {
            get { return _driveTrain.GetCurrentSpeed(); }
        }

        public override void InjectDependencies(IContainer container)
        {
            _driveTrain = container.GetVehicleComponent<DriveTrainController>();
        }
    }
}
