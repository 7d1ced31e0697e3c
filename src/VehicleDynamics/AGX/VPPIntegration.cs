using UnityEngine;

namespace VehicleDynamics.AGX
{
    /// <summary>Marks a GameObject whose physics is joined to Vehicle Physics Pro.</summary>
    public class VPPIntegration : MonoBehaviour
    {
    }
}
