using System.Collections.Generic;
using AGXUnity.Model;
using VehicleDynamics.ComponentBasedModel;

/// <summary>The vehicle's shovel: the terrains it digs in, and whether it is digging.</summary>
public class ShovelManager : BaseVehicleComponent
{
    public bool _isDigging;
    public List<DeformableTerrain> terrains;

    public bool IsInitialized()
    {
        return terrains != null;
    }
}
