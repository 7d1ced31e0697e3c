/*
 * Removes soil particles that touch the bucket base shape this component sits on. Initialize
 * records the shape's native geometry UUID and hooks Post after each simulation step. Post waits
 * until the shovel manager reports it is initialized and its first terrain has a native object. It
 * then removes every particle in that terrain's granular system that is in contact with this
 * geometry. Only the first terrain in the manager's list is examined. The handler is removed on
 * destroy.
 */
using UnityEngine;
using AGXUnity;
using AGXUnity.Utils;

public class ShovelBaseRemover : ScriptComponent
{
    private agx.Uuid geometryUUID;


    [SerializeField]
    private ShovelManager shovelManager;

    protected override bool Initialize()
    {
        // The shape is initialized first so its native geometry exists when its UUID is read.
        geometryUUID = GetComponent<AGXUnity.Collide.Shape>().GetInitialized<AGXUnity.Collide.Shape>().NativeGeometry.getUuid();

        Simulation.Instance.StepCallbacks.PostStepForward += Post;
        
        print("BucketBase initialized");

        return true;
    }

    private void Post()
    {
        // Skips every step until the manager is ready, so no particles are removed before then.
        if(!shovelManager.IsInitialized()){
            return;
        }

        if(shovelManager?.terrains != null){
            // Requires the first terrain's native object, since its soil interface supplies the
            // granular system.
            if(shovelManager?.terrains[0]?.Native != null){

                agxCollide.Space space = Simulation.Instance.Native.getSpace();

                agxCollide.ParticleGeometryContactVector geometryParticleContacts = space.getParticleGeometryContacts();

                agx.GranularBodySystem granularBodySystem = shovelManager.terrains[0].Native.getSoilSimulationInterface().getGranularBodySystem();

                foreach (agx.ParticleGeometryContactPtr geometryParticleContact in geometryParticleContacts)
                {
                    
                    // Only contacts whose geometry UUID equals this shape's are acted on.
                    if (space.getGeometry(geometryParticleContact.getGeometry()).getUuid().EqualWith(this.geometryUUID))
                    {
                        agx.ParticleSystem particleSystem = granularBodySystem;
                        
                        agx.ParticlePtr particle = particleSystem.getParticle(geometryParticleContact.getParticleId());

                        // Removal happens right after the step, before the next step uses the
                        // particle.
                        particleSystem.removeParticle(particle);
                        
                    }
                }
            }
        }
    }
    
    private void OnDestroy()
    {
        Simulation.Instance.StepCallbacks.PostStepForward -= Post;
    }
}
