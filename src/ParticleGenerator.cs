/*
 * Creates soil particles in the bucket manager's AGX terrain, either one at a given position or a
 * counted batch spaced 0.2 seconds apart at this object's position. In both cases x is negated
 * before the position reaches AGX.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleGenerator : MonoBehaviour
{
    [SerializeField]
    private BucketManager bucketManager;

    public GameObject particle;

    private int numOfParticles;

    public void ClickOnGenerate(int numOfParticles)
    {
        this.numOfParticles = numOfParticles;

        StartCoroutine("GenerateParticles");
    }

    IEnumerator GenerateParticles()
    {
        // bucketManager must be assigned; only a missing terrain is checked.
        if (bucketManager.terrain)
        {
            for (int i = 0; i < numOfParticles; i++)
            {
                var newParticle = bucketManager.terrain.Native.getSoilSimulationInterface().createSoilParticle();
                var newPos = this.transform.position;
                newParticle.setPosition(new agx.Vec3(-newPos.x, newPos.y, newPos.z));
                yield return new WaitForSeconds(0.2f);
            }
        }

    }

    public void GenerateParticleAt(Vector3 position)
    {
        if (bucketManager.terrain)
        {
            var newParticle = bucketManager.terrain.Native.getSoilSimulationInterface().createSoilParticle();
            newParticle.setPosition(new agx.Vec3(-position.x, position.y, position.z));
        }
    }
}
