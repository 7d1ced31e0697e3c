/*
 * Holds one LineRenderer reference for a circuit, with no behaviour.
 */
using UnityEngine;

namespace TellaDor.Graphics
{
    public class CircuitLineRendererDescriptor : MonoBehaviour
    {
        public LineRenderer circuitLineRenderer;
    }
}
