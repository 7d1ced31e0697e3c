/*
 * Unity component listing a front fork's wheel transforms, starting as an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VehicleDynamics.Descriptors.Algoryx
{
    public class AGXFrontForkPartsDescriptor : MonoBehaviour
    {
        public List<Transform> Wheels = new List<Transform>();
    }
}
