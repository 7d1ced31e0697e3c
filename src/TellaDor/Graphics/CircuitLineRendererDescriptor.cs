using UnityEngine;

namespace TellaDor.Graphics
{
    /// <summary>The line that draws an exercise's circuit.</summary>
    public class CircuitLineRendererDescriptor : MonoBehaviour
    {
        public LineRenderer circuitLineRenderer;
    }
}
