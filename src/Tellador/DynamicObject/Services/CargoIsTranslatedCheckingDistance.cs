/*
 * A Unity component with no fields or methods, so attaching it to a GameObject adds no behaviour.
 */
using UnityEngine;

namespace Tellador.DynamicObject.Services
{
    public class CargoIsTranslatedCheckingDistance : MonoBehaviour
    {
    }
}
