using UnityEngine;

namespace VehicleDynamics.Descriptors
{
    /// <summary>The instructor seat's model of the trainee's vehicle.</summary>
    public class PIDescriptor : MonoBehaviour
    {
    }
}
