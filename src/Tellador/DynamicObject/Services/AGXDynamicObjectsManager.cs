/*
 * A Unity component with no fields or methods of its own, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace Tellador.DynamicObject.Services
{
    public class AGXDynamicObjectsManager : MonoBehaviour
    {
    }
}
