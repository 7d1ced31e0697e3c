using UnityEngine;

namespace DynamicTerrain.Components
{
    /// <summary>A terrain of the scene that its wrapper registers with the terrain service.</summary>
    public class DeformableTerrain : MonoBehaviour
    {
    }
}
