using VehicleDynamics.ComponentBasedModel;

/// <summary>The vehicle's shovel: whether it is digging.</summary>
public class ShovelManager : BaseVehicleComponent
{
    public bool _isDigging;
}
