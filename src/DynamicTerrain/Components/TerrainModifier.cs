using UnityEngine;

namespace DynamicTerrain.Components
{
    /// <summary>An object of the scene that modifies terrains, which its wrapper registers with the terrain service.</summary>
    public class TerrainModifier : MonoBehaviour
    {
    }
}
