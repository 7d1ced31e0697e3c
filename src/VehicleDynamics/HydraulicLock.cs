/*
 * Vehicle component implementing IHydraulicLock with a publicly settable flag that starts false.
 */
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics
{
    public class HydraulicLock : BaseVehicleComponent, IHydraulicLock
    {
        public bool IsLocked { get; set; }
    }
}
