/*
 * Deletes soil particles that touch this object's shape. Initialize stores the shape's native
 * geometry UUID and hooks Post into the simulation's post-step callback. After each step, Post
 * scans the space's particle-geometry contacts. For each contact whose geometry has that UUID, it
 * removes the particle from the terrain's granular body system and counts it. Holding P spawns
 * soil particles above the origin for testing. OnDestroy unhooks the callback.
 */
using agx;
using agxUtil;
using AGXUnity;
using AGXUnity.Collide;
using AGXUnity.Model;
using UnityEngine;

public class ParticleSink : ScriptComponent
{
    //Geometry Uuid of the shape
    private Uuid geometryUUID;
    public DeformableTerrain terrain;
    private int particlesCounter;

    protected override bool Initialize()
    {
        particlesCounter = 0;
        // GetInitialized ensures the shape has created its native geometry before its UUID is
        // read.
        geometryUUID = GetComponent<Shape>().GetInitialized<Shape>().NativeGeometry.getUuid();
        Simulation.Instance.StepCallbacks.PostStepForward += Post;
        Debug.Log(geometryUUID.str());
        return true;
    }

    private void Post()
    {
        agxCollide.Space space = Simulation.Instance.Native.getSpace();

        agxCollide.ParticleGeometryContactVector geometryParticleContacts = space.getParticleGeometryContacts();

        // Particles are looked up in the assigned terrain's granular system, so only that
        // terrain's soil is removed.
        agx.GranularBodySystem granularBodySystem = terrain.Native.getSoilSimulationInterface().getGranularBodySystem();
        foreach (agx.ParticleGeometryContactPtr geometryParticleContact in geometryParticleContacts)
        {
            // Geometries are matched by UUID, because the contact holds only a geometry id
            // resolved through the space.
            if (space.getGeometry(geometryParticleContact.getGeometry()).getUuid().EqualWith(this.geometryUUID))
            {
                agx.ParticleSystem particleSystem = granularBodySystem;
                agx.ParticlePtr particle = particleSystem.getParticle(geometryParticleContact.getParticleId());
                // The counter only increases and is logged on every removal.
                particlesCounter++;
                Debug.Log($"particlesCounter {particlesCounter}");
                particleSystem.removeParticle(particle);
                
            }
        }
    }

    private void Update()
    {
        // Each frame the key is held, one particle is spawned at height 3 with x and z random in
        // ±0.4.
        if (Input.GetKey(KeyCode.P))
            terrain.Native.getSoilSimulationInterface().createSoilParticle().setPosition(new agx.Vec3(UnityEngine.Random.Range(-.4f, .4f), 3, UnityEngine.Random.Range(-.4f, .4f)));
    }

    private void OnDestroy()
    {
        // Removing the handler stops Post from running against a destroyed component.
        Simulation.Instance.StepCallbacks.PostStepForward -= Post;
    }
}
