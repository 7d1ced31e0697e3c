using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.AGX
{
    /// <summary>The steering axle of an AGX vehicle. AGXWheelSync looks it up; its work is not part of this program.</summary>
    public class SteerAxleAGX : BaseVehicleComponent
    {
    }
}
