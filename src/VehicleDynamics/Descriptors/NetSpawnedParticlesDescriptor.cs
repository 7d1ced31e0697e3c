using UnityEngine;

namespace VehicleDynamics.Descriptors
{
    /// <summary>Particle effects that the network spawns around a vehicle.</summary>
    public class NetSpawnedParticlesDescriptor : MonoBehaviour
    {
    }
}
