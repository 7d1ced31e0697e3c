/*
 * A Unity component with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace VehicleDynamics.AGX
{
    public class AlgoryxInternalInterfaces : MonoBehaviour
    {
    }
}
