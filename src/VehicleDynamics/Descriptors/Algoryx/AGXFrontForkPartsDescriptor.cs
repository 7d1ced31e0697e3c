using System.Collections.Generic;
using UnityEngine;

namespace VehicleDynamics.Descriptors.Algoryx
{
    /// <summary>The graphic wheels of an AGX vehicle, in the order of its physics wheels.</summary>
    public class AGXFrontForkPartsDescriptor : MonoBehaviour
    {
        public List<Transform> Wheels = new List<Transform>();
    }
}
