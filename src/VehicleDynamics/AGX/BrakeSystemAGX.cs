/*
 * A vehicle component that keeps all of BaseVehicleComponent's empty lifecycle hooks unchanged.
 */
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.AGX
{
    public class BrakeSystemAGX : BaseVehicleComponent
    {
    }
}
