/*
 * Vehicle component implementing IRabbitTurtleComponent with a settable flag that starts false.
 */
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics
{
    public class RabbitTurtleComponent : BaseVehicleComponent, IRabbitTurtleComponent
    {
        public bool IsRabbitModeActive { get; set; }
    }
}
