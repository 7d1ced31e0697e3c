/*
 * Spawns soil particles at this object's position for testing. Pressing keypad minus starts a
 * coroutine that creates numOfParticles particles, one every 0.2 seconds. They go into the bucket
 * manager's terrain when a bucket manager is set, otherwise into the assigned terrain. Pressing
 * keypad plus instantiates another generator prefab under this object's grandparent and passes it
 * the same bucket manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AGXUnity;

public class SimpleParticleGenerator : MonoBehaviour
{
    public GameObject particle;
    public BucketManager bucketManager;


    public GameObject prefabGenPart;
    public AGXUnity.Model.DeformableTerrain terrain;
    [SerializeField]
    private int numOfParticles;

    GameObject gen;


    public void ClickOnGenerate(int numOfParticles)
    {
        this.numOfParticles = numOfParticles;
        // The coroutine is started by name, so several presses run several coroutines at once.
        StartCoroutine("GenerateParticles");
    }

    public void SeBucketManager(BucketManager bucket)
    {
        bucketManager = bucket;
    }

    IEnumerator GenerateParticles()
    {

        // With neither a bucket manager nor a terrain, nothing is spawned and only a message is
        // printed.
        if (bucketManager || terrain)
        {
            for (int i = 0; i < numOfParticles; i++)
            {
                // The bucket manager's terrain takes precedence over the assigned terrain.
                if (bucketManager)
                {
                    var sand = bucketManager.terrain.Native.getSoilSimulationInterface().createSoilParticle();
                    Vector3 pos = transform.position;
                    // x is negated when building the native vector, matching the handedness flip
                    // between Unity and AGX coordinates.
                    sand.setPosition(new agx.Vec3(-pos.x, pos.y, pos.z));
                }
                else
                {
                    var sand = terrain.Native.getSoilSimulationInterface().createSoilParticle();
                    Vector3 pos = transform.position;
                    sand.setPosition(new agx.Vec3(-pos.x, pos.y, pos.z));
                }


                // Spawns one particle every 0.2 s, so 10 particles take about two seconds.
                yield return new WaitForSeconds(0.2f);
            }
        }
        else
        {
            print("No terrain");
        }


    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.KeypadMinus))
            ClickOnGenerate(numOfParticles);

        if (Input.GetKeyDown(KeyCode.KeypadPlus))
            CreateParticlesGen();
    }


    void CreateParticlesGen()
    {
        if (prefabGenPart)
        {
            // The copy is parented to this object's grandparent, so this object must have both a
            // parent and a grandparent.
            gen = Instantiate(prefabGenPart, transform.parent.parent);
            // The new generator shares this one's bucket manager, so it spawns into the same
            // bucket terrain.
            gen.GetComponentInChildren<SimpleParticleGenerator>().SeBucketManager(bucketManager);
        }
    }
}
