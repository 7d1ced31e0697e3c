/*
 * Empty MonoBehaviour in the DynamicTerrain namespace, with no data or behaviour.
 */
using UnityEngine;

namespace DynamicTerrain.Components
{
    public class TerrainModifier : MonoBehaviour
    {
    }
}
