/*
 * Unity component exposing a single GameObject reference named particlePivot.
 */
using UnityEngine;

namespace VehicleDynamics.Descriptors
{
    public class DustParticleDescriptor : MonoBehaviour
    {
        public GameObject particlePivot;
    }
}
