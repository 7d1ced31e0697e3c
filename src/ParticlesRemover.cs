/*
 * After each simulation step, removes every granular particle touching this object's shape from a
 * terrain's granular system. The terrain comes from the inspector. It is replaced by the first
 * terrain from the optional terrains service once that service reports ready.
 */
using System.Collections.Generic;
using UnityEngine;
using AGXUnity;
using agx;
using agxCollide;
using AGXUnity.Collide;
using AGXUnity.Model;
using TellaDor.Services;
using Zenject;

public class ParticlesRemover : ScriptComponent
{
	agx.Uuid geometryUUID;
	
	[SerializeField]
	DeformableTerrain terrain;

	private IDeformableTerrainsOperationsService _deformableTerrainsService;

	[Inject]
	private void Resolve([InjectOptional]
		    IDeformableTerrainsOperationsService deformableTerrainsService)
	{
		_deformableTerrainsService = deformableTerrainsService;
		
		if (_deformableTerrainsService != null)
		{
			_deformableTerrainsService.OnServiceReady += OnDeformableTerrainsServiceReady;
		}
	}

	private void OnDeformableTerrainsServiceReady(IService service)
	{
		List<DeformableTerrain> terrainList = _deformableTerrainsService.GetDeformableTerrains();

		// A null or empty list leaves the current terrain unchanged.
		if (terrainList == null || terrainList.Count <= 0)
		{
			return;
		}

		terrain = terrainList[0];
	}
	
	protected override bool Initialize()
	{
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
				// Only contacts with this shape's geometry, matched by UUID, lead to removal, and
				// without a terrain nothing is removed.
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
