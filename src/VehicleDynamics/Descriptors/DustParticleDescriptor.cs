using UnityEngine;

namespace VehicleDynamics.Descriptors
{
    /// <summary>Where a vehicle's dust effects are attached.</summary>
    public class DustParticleDescriptor : MonoBehaviour
    {
        public GameObject particlePivot;
    }
}
