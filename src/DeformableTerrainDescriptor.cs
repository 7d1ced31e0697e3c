/*
 * Serialized holder that pairs a terrain id, which other code can change at runtime, with its
 * TerrainCollider, which other code can only read.
 */
using UnityEngine;

public class DeformableTerrainDescriptor : MonoBehaviour
{
    [SerializeField] private int terrainId;
    [SerializeField] private TerrainCollider terrainCollider;

    public int TerrainId { get => terrainId; set => terrainId = value; }
    
    public TerrainCollider TerrainCollider { get => terrainCollider; }
}
