/*
 * Vehicle component deriving from BaseVehicleComponent, adding no members of its own.
 */
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.AGX
{
    public class SteerAxleAGX : BaseVehicleComponent
    {
    }
}
