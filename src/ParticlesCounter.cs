/*
 * After every simulation step, deletes each granular particle touching this object's shape from
 * the terrain's granular system. If no terrain is set, one is looked up in the scene during
 * initialization. Without a terrain, the step callback does nothing.
 */
using UnityEngine;
using AGXUnity;
using agx;
using agxCollide;
using agxData;
using AGXUnity.Collide;
using AGXUnity.Model;

public class ParticlesCounter : ScriptComponent
{
	agx.Uuid geometryUUID;
	
	DeformableTerrain terrain;
	
	public int numOfParticles;
	
	protected override bool Initialize()
	{
		if (terrain == null)
		{
			terrain = FindAnyObjectByType<DeformableTerrain>();
			if (terrain != null)
			{
				MonoBehaviour.print("ParticlesRemover: Terrain found: " + terrain);
			} 
			else 
			{
				MonoBehaviour.print("ParticlesRemover: Terrain not found");
			}
		}
		
		// The native geometry's UUID identifies this shape among all particle contacts in the
		// space.
		geometryUUID = GetComponent<AGXUnity.Collide.Shape>().GetInitialized<AGXUnity.Collide.Shape>().NativeGeometry.getUuid();
		
		Simulation.Instance.StepCallbacks.PostStepForward += Post;
		
		return true;
	}
	
	void Post()
	{
		if (terrain)
        {
			agxCollide.Space ourSpace = Simulation.Instance.Native.getSpace();
			ParticleGeometryContactVector pair = ourSpace.getParticleGeometryContacts();
			
			GranularBodySystem granularBodySystem = terrain.Native.getSoilSimulationInterface().getGranularBodySystem();
			
			foreach (ParticleGeometryContactPtr contact in pair)
			{
				// Contacts cover the whole simulation space, so only those whose geometry matches
				// this shape's UUID lead to removal.
				if(ourSpace.getGeometry(contact.getGeometry()).getUuid().EqualWith(geometryUUID))
				{
					ParticlePtr particle = granularBodySystem.getParticle(contact.getParticleId());
					granularBodySystem.removeParticle(particle);
				}
			}
		}
	}

	private void OnDestroy()
	{
		Simulation.Instance.StepCallbacks.PostStepForward -= Post;
	}
}
