using System.Collections.Generic;
using AGXUnity.Model;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics
{
    /// <summary>The blade's soil detector: the terrain service hands it the terrains it measures in.</summary>
    public class BladeMassDetector : BaseVehicleComponent
    {
        public List<DeformableTerrain> Terrains { get; private set; }

        public void InitializedByService(List<DeformableTerrain> terrains)
        {
            Terrains = terrains;
        }
    }
}
