/*
 * Tracks whether the vehicle's shovel is digging. The overload that takes terrains stores them
 * with the native AGX shovel and hooks Post to run after each simulation step. The other overload
 * only sets an empty list. Dispose unhooks Post and clears the terrains.
 */
using System.Collections.Generic;
using AGXUnity;
using AGXUnity.Model;
using TellaDor.SimulatorModes;
using VehicleDynamics.ComponentBasedModel;

/// <summary>The vehicle's shovel: the terrains it digs in, and whether it is digging.</summary>
public class ShovelManager : BaseVehicleComponent
{
    public bool _isDigging;
    public List<DeformableTerrain> terrains;
    private agxTerrain.Shovel _shovel;

    public bool IsInitialized()
    {
        // True once either InitializedByService overload has run, and false again after Dispose.
        return terrains != null;
    }

    public void InitializedByService(ShovelParameters shovel, List<DeformableTerrain> deformableTerrains, bool isRemote, Mode simulatorMode)
    {
        terrains = deformableTerrains;
        _shovel = shovel.deformableTerrainShovel.Native;
        // Each call adds one more subscription, and each Dispose removes one.
        Simulation.Instance.StepCallbacks.PostStepForward += Post;
    }

    // Digging while a terrain reports soil in the shovel
    private void Post()
    {
        // A null or empty terrain list gives false; a single terrain with one particle is enough
        // for true.
        _isDigging = terrains != null && terrains.Exists(terrain => terrain.Native.getToolCollection(_shovel).getSoilParticleAggregate().getInnerBodyParticles().Count > 0);
    }

    public void InitializedByService(ShovelParameters shovel, bool isRemote, Mode simulatorMode)
    {
        terrains = new List<DeformableTerrain>();
    }

    public void Dispose()
    {
        Simulation.Instance.StepCallbacks.PostStepForward -= Post;
        terrains = null;
    }
}
