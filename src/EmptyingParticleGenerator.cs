/*
 * Puts soil particles into an AGX deformable terrain and runs the emptying smoke, stone and
 * ambient effects. ClickOnGenerate starts a coroutine that creates one particle every 0.2 seconds
 * at this object's position. It uses the bucket manager's terrain if there is one, otherwise the
 * shovel manager's first terrain. BucketManager calls GenerateParticleAt for each particle leaving
 * a tilted bucket and StopParticlesGenaration when emptying stops. Both act only when
 * fxPaticlesEnable is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmptyingParticleGenerator : MonoBehaviour
{
    public bool fxPaticlesEnable = false;
    public BucketManager bucketManager;
    public ShovelManager shovelManager;

    [SerializeField]
    private ParticleSystem fxParticlesEmptiyingSmoke;
    [SerializeField]
    private ParticleSystem fxParticlesEmptiyingStones;
    [SerializeField]
    private ParticleSystem fxParticlesAmbiental;

    private int numOfParticles;


    public void ClickOnGenerate(int numOfParticles)
    {
        this.numOfParticles = numOfParticles;

        // The loop reads numOfParticles on every pass, so a new call changes the count of a
        // coroutine already running.
        StartCoroutine("GenerateParticles");
    }

    IEnumerator GenerateParticles()
    {
        int i;
        if (bucketManager && bucketManager.terrain)
        {
            for (i = 0; i < numOfParticles; i++)
            {
                var newParticle = bucketManager.terrain.Native.getSoilSimulationInterface().createSoilParticle();
                var newPos = this.transform.position;
                // x is negated when the Unity position is handed to AGX; y and z pass through
                // unchanged.
                newParticle.setPosition(new agx.Vec3(-newPos.x, newPos.y, newPos.z));
                yield return new WaitForSeconds(0.2f);
            }
        }
        else if (shovelManager && shovelManager.terrains[0])
        {
            // Reached only when the bucket manager or its terrain is missing.
            for (i = 0; i < numOfParticles; i++)
            {
                var newParticle = shovelManager.terrains[0].Native.getSoilSimulationInterface().createSoilParticle();
                var newPos = this.transform.position;
                newParticle.setPosition(new agx.Vec3(-newPos.x, newPos.y, newPos.z));
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    public void GenerateParticleAt()
    {
        if (fxPaticlesEnable && bucketManager)
        {
            // Each system is started only while it is not emitting, so calls made for every
            // particle only start idle systems.
            if (fxParticlesEmptiyingSmoke && !fxParticlesEmptiyingSmoke.isEmitting)
            {
                fxParticlesEmptiyingSmoke.Play();
            }
            if (fxParticlesEmptiyingStones && !fxParticlesEmptiyingStones.isEmitting)
            {
                fxParticlesEmptiyingStones.Play();
            }
            if (fxParticlesAmbiental && !fxParticlesAmbiental.isEmitting)
            {
                fxParticlesAmbiental.Play();
            }
        }
        else if (fxPaticlesEnable && shovelManager)
        {
            // Same effects; this branch matters only when no bucket manager is set.
            if (fxParticlesEmptiyingSmoke && !fxParticlesEmptiyingSmoke.isEmitting)
            {
                fxParticlesEmptiyingSmoke.Play();
            }
            if (fxParticlesEmptiyingStones && !fxParticlesEmptiyingStones.isEmitting)
            {
                fxParticlesEmptiyingStones.Play();
            }
            if (fxParticlesAmbiental && !fxParticlesAmbiental.isEmitting)
            {
                fxParticlesAmbiental.Play();
            }
        }
    }

    public void StopParticlesGenaration()
    {
        if (fxPaticlesEnable)
        {
            // Stops only the systems that are still playing.
            if (fxParticlesEmptiyingSmoke && fxParticlesEmptiyingSmoke.isPlaying)
            {
                fxParticlesEmptiyingSmoke.Stop();
            }
            if (fxParticlesEmptiyingStones && fxParticlesEmptiyingStones.isPlaying)
            {
                fxParticlesEmptiyingStones.Stop();
            }
            if (fxParticlesAmbiental && fxParticlesAmbiental.isPlaying)
            {
                fxParticlesAmbiental.Stop();
            }
        }
    }
}
