/*
 * Holds three public serialized references: a bucket area, a bucket base and an emptying particle
 * generator. It has no behaviour of its own.
 */
using AGXUnity.Collide;
using UnityEngine.SceneManagement;
using VehicleDynamics.ComponentBasedModel;
using UnityEngine;

namespace VehicleDynamics.Components
{
    public class BucketAreasManager : BaseVehicleComponent
    {
        [SerializeField]
        public BuckektArea bucketArea;

        [SerializeField]
        public BucketBase bucketBase;

        [SerializeField]
        public EmptyingParticleGenerator emptyingParticlesGenerator;
    }
}
