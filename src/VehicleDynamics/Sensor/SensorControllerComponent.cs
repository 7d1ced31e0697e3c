using UnityEngine;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.Sensor
{
    /// <summary>The vehicle's sensors: its speed, as the drive train measures it, and its tilt.</summary>
    public class SensorControllerComponent : BaseVehicleComponent, IInclinometer
    {
        public float Pitching
        {
            get { return Mathf.DeltaAngle(0, transform.eulerAngles.x); }
        }

        public float Rolling
        {
            get { return Mathf.DeltaAngle(0, transform.eulerAngles.z); }
        }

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
