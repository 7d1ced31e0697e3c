/*
 * Vehicle component holding a parking brake flag. The flag starts false, and only SetParkingBrake
 * changes it.
 */
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics
{
    public class DumperBrakes : BaseVehicleComponent
    {
        public bool ParkingBrake { get; private set; }

        public void SetParkingBrake(bool enabled)
        {
            ParkingBrake = enabled;
        }
    }
}
