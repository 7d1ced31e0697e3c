/*
 * Removes the soil particles that touch this object's collision geometry after each simulation
 * step, and raises a running count through CallOnMassVariation. Initialize takes the geometry UUID
 * and registers the post-step callback. OnDestroy removes that callback.
 */
using agx;
using agxCollide;
using agxCSharpExtensions;
using agxTerrain;
using AGXUnity;
using AGXUnity.Collide;
using UnityEngine;

public class HopperParticlesDetector : AGXParticlesDetector
{
	private Uuid geometryUUID;

	private int numOfParticles;

	private void Start()
	{
		Initialize();
	}

	public override void Initialize()
	{
		base.Initialize();
		// Removing before adding keeps one registration if Initialize runs again.
		Simulation.Instance.StepCallbacks.PostStepForward -= CheckParticlesCollisions;
		Simulation.Instance.StepCallbacks.PostStepForward += CheckParticlesCollisions;
		geometryUUID = GetComponent<AGXUnity.Collide.Shape>().GetInitialized<AGXUnity.Collide.Shape>().NativeGeometry.getUuid();
		numOfParticles = 0;
	}

	private void CheckParticlesCollisions()
	{
		agxCollide.Space space = Simulation.Instance.Native.getSpace();
		foreach (ParticleGeometryContactPtr contact in space.getParticleGeometryContacts())
		{
			// Matches contacts by UUID against this object's geometry.
			if (space.getGeometry(contact.getGeometry()).getUuid().EqualWith(geometryUUID))
			{
				GranularBodySystem granularBodySystem = terrain.Native.getSoilSimulationInterface().getGranularBodySystem();
				ParticlePtr particle = granularBodySystem.getParticle(contact.getParticleId());
				// Contacts already stamped with uint.MaxValue only remove the particle. Other
				// contacts first add to the count, then get stamped.
				if (contact.getParticleId() == uint.MaxValue)
				{
					granularBodySystem.removeParticle(particle);
				}
				else
				{
					numOfParticles++;
					CallOnMassVariation(numOfParticles);
					contact.setParticleId(uint.MaxValue);
					granularBodySystem.removeParticle(particle);
				}
			}
		}
	}

	private void OnDestroy()
	{
		Simulation.Instance.StepCallbacks.PostStepForward -= CheckParticlesCollisions;
	}
}
