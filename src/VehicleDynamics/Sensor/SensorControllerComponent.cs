/*
 * Provides inclinometer readings from this object's world rotation, and the speed from the drive
 * train that the container injects.
 */
using UnityEngine;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.Sensor
{
    public class SensorControllerComponent : BaseVehicleComponent, IInclinometer
    {
        public float Pitching
        {
            // Euler angles run from 0 to 360; DeltaAngle maps them to -180 to 180, so 350 reads
            // -10.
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
