/*
 * After each simulation step, scans every particle–geometry contact in the native space. Each
 * particle touching this object's own shape is removed from the terrain's granular system.
 * `Initialize` records the shape's geometry id and subscribes `Post` to the step callback, and
 * `OnDestroy` unsubscribes it.
 */
using AGXUnity;
using AGXUnity.Collide;
using AGXUnity.Utils;
using agx;
using agxCollide;
using agxTerrain;
using Assets.Tractor.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BucketBase : ScriptComponent
{
    private Uuid geometryUUID;

    [SerializeField]
    private BucketManager bucketManager;

    protected override bool Initialize()
    {
        geometryUUID = GetComponent<AGXUnity.Collide.Shape>().GetInitialized<AGXUnity.Collide.Shape>().NativeGeometry.getUuid();
        // `Post` runs after every forward step from here on, until `OnDestroy` detaches it.
        Simulation.Instance.StepCallbacks.PostStepForward += Post;
        print("BucketBase initialized");

        return true;
    }

    private void Post()
    {
        // Without a terrain or its native instance, nothing is removed.
        if (bucketManager?.terrain != null)
        {
            if (bucketManager?.terrain?.Native != null)
            {
                agxCollide.Space space = Simulation.Instance.Native.getSpace();

                ParticleGeometryContactVector vector = space.getParticleGeometryContacts();

                GranularBodySystem granularBodySystem = bucketManager.terrain.Native.getSoilSimulationInterface().getGranularBodySystem();

                foreach (ParticleGeometryContactPtr contact in vector)
                    if (space.getGeometry(contact.getGeometry()).getUuid().EqualWith(geometryUUID))
                    {
                        ParticlePtr particle = granularBodySystem.getParticle(contact.getParticleId());

                        granularBodySystem.removeParticle(particle);
                    }
            }
        }
    }

    private void OnDestroy()
    {
        // Detaches the handler, so the simulation no longer calls into a destroyed component.
        Simulation.Instance.StepCallbacks.PostStepForward -= Post;
    }
}
