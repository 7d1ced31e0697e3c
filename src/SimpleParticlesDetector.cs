/*
 * Logs a message for each particle contact with this object's shape after every simulation step.
 * Setup is delayed: Initialize schedules CustomInitialize ten seconds later. That method reads the
 * shape's UUID and name and only then hooks the step callback.
 */
using AGXUnity;
using agx;
using agxCollide;
using AGXUnity.Collide;
using AGXUnity.Model;
using UnityEngine;

public class SimpleParticlesDetector : ScriptComponent
{
    agx.Uuid geometryUUID;

    string collName;
    
    bool isInitialized = false;
    
    

    protected override bool Initialize()
    {
        MonoBehaviour.print("Initialize");

        // Invoke looks the method up by its name string, so renaming CustomInitialize stops the
        // setup from running.
        Invoke("CustomInitialize", 10);
        
        return true;
    }

    private void CustomInitialize()
    {
        MonoBehaviour.print("CustomInitialize");
        geometryUUID = GetComponent<AGXUnity.Collide.Shape>().GetInitialized<AGXUnity.Collide.Shape>().NativeGeometry.getUuid();
		collName = GetComponent<AGXUnity.Collide.Shape>().GetInitialized<AGXUnity.Collide.Shape>().NativeGeometry.getName();
        
		Simulation.Instance.StepCallbacks.PostStepForward += Post;
		
		isInitialized = true;
    }

    void Post()
    {
        if (isInitialized)
        {
            CheckParticlesCollisions();
        }
    }
    
    public void CheckParticlesCollisions()
    {
        agxCollide.Space ourSpace = Simulation.Instance.Native.getSpace();
	    ParticleGeometryContactVector pair = ourSpace.getParticleGeometryContacts();

		if (pair != null)
		{
		    foreach (ParticleGeometryContactPtr contact in pair)
		    {
		        if(ourSpace.getGeometry(contact.getGeometry()).getUuid().EqualWith(geometryUUID))
                {
                    MonoBehaviour.print("colisiono");
                }
		    }
		}
    }

    private void OnDestroy()
    {
        // In C#, removing a handler that was never added does nothing, for example when the object
        // is destroyed within the ten seconds.
        Simulation.Instance.StepCallbacks.PostStepForward -= Post;
    }
}
