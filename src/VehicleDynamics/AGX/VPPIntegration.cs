/*
 * Unity MonoBehaviour in the AGX namespace, with no members of its own.
 */
using UnityEngine;

namespace VehicleDynamics.AGX
{
    public class VPPIntegration : MonoBehaviour
    {
    }
}
