/*
 * Logs each frame how many soil particles the shovel holds from each of two terrains.
 */
using agx;
using agxCollide;
using agxTerrain;
using AGXUnity;
using AGXUnity.Collide;
using AGXUnity.Model;
using UnityEngine;

public class MultipleShovelLoad : MonoBehaviour
{
    [SerializeField] public DeformableTerrain[] terrain;
    [SerializeField] public DeformableTerrainShovel shovel;
    [SerializeField] public float[] particlesInShovel;
    [SerializeField] public DeformableTerrain terrain1;
    [SerializeField] public DeformableTerrain terrain2;
    [SerializeField] public float p1;
    [SerializeField] public float p2;

    void Start()
    {
        // The array is sized from the terrain list, while Update reads only terrain1 and terrain2.
        particlesInShovel = new float[terrain.Length];   
    }

    // Update is called once per frame
    void Update()
    {
        agxTerrain.Shovel primaryShovel = shovel.Native;
        // Each count is the number of inner body particles in the soil aggregate of that terrain's
        // tool collection for the shovel.
        TerrainToolCollection terrainToolCollection = terrain1.Native.getToolCollection(primaryShovel);
        p1 = terrainToolCollection.getSoilParticleAggregate().getInnerBodyParticles().Count;

        TerrainToolCollection terrainTool2 = terrain2.Native.getToolCollection(primaryShovel);
        p2 = terrainTool2.getSoilParticleAggregate().getInnerBodyParticles().Count;
        print("p1  = " + p1 + " p2 " + p2);
    }
}
