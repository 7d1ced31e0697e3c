using UnityEngine;

namespace VehicleDynamics.AGX
{
    /// <summary>Marks a GameObject that holds AGX (Algoryx) physics interfaces.</summary>
    public class AlgoryxInternalInterfaces : MonoBehaviour
    {
    }
}
