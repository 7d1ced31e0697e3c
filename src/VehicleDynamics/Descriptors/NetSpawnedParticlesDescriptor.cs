/*
 * Unity MonoBehaviour descriptor with no fields or methods of its own.
 */
using UnityEngine;

namespace VehicleDynamics.Descriptors
{
    public class NetSpawnedParticlesDescriptor : MonoBehaviour
    {
    }
}
