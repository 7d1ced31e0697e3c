/*
 * Estimates the soil mass carried by a shovel. The particle weight comes from configuration
 * through Zenject injection, and the terrains arrive from a service call. GetMass multiplies the
 * inner-body particle count across all terrains by that weight.
 */
using System.Collections.Generic;
using AGXUnity.Model;
using TellaDor.Configuration;
using UnityEngine;
using VehicleDynamics.ComponentBasedModel;
using Zenject;

namespace VehicleDynamics
{
    public class BladeMassDetector : BaseVehicleComponent
    {
        [SerializeField] private DeformableTerrainShovel shovel;

        private float _particleWeight;

        public List<DeformableTerrain> Terrains { get; private set; }

        [Inject]
        private void Resolve(IConfiguration configuration)
        {
            configuration.TryGetValue("Configuration_ParticleWeight", out _particleWeight);
        }

        public void InitializedByService(List<DeformableTerrain> terrains)
        {
            Terrains = terrains;
        }

        public float GetMass()
        {
            int particles = 0;
            if (Terrains != null)
            {
                foreach (DeformableTerrain terrain in Terrains)
                {
                    particles += terrain.Native.getToolCollection(shovel.Native).getSoilParticleAggregate().getInnerBodyParticles().Count;
                }
            }
            // Example: 120 particles at a weight of 0.5 give 60. Until InitializedByService
            // supplies terrains, the count stays 0, and so does the mass.
            return particles * _particleWeight;
        }
    }
}
