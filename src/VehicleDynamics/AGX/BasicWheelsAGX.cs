/*
 * Vehicle component that exposes the wheel layout as IWheels. The WheelsAGX instance starts
 * non-null, and serialized data can replace it.
 */
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.AGX
{
    public class BasicWheelsAGX : BaseVehicleComponent, IWheels
    {
        public WheelsAGX WheelsAgx = new WheelsAGX();
    }
}
