/*
 * Registers the TerrainModifier on this GameObject with the deformable-terrain service when the
 * scene initializes, and unregisters it when the scene finalizes, through the orchestrator's flow.
 */
using DynamicTerrain.Components;
using TellaDor.Services;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.DeformableTerrains
{
    [RequireComponent(typeof(TerrainModifier))]
    public class TerrainModifierWrapper : MonoBehaviour, IInitializeInScene, IFinalizeInScene
    {
        private IDeformableTerrainsOperationsService _deformableTerrainService;
        private TerrainModifier _modifier;

        /// <summary>
        /// Unlike DeformableTerrainWrapper, this subscribes even when the object is inactive and
        /// applies no simulator-mode check.
        /// </summary>
        [Inject]
        private void Inject(IOrchestrator orchestrator, IDeformableTerrainsOperationsService deformableService)
        {
            this._deformableTerrainService = deformableService;
            SubscribeToFlow(orchestrator);
        }

        public void SubscribeToFlow(IOrchestrator orchestrator)
        {
            orchestrator.SubscribeInitializeInScene(this);
            orchestrator.SubscribeFinalizeInScene(this);
        }

        public void InitializeInScene()
        {

            if (this._deformableTerrainService == null)
            {
                Debug.LogError("Deformable Terrain Service is null. This terrain modifier cannot be initialized");
                return;
            }
            _modifier = this.GetComponent<TerrainModifier>();
            _deformableTerrainService.RegisterTerrainModifier(_modifier);
        }

        public void FinalizeInScene()
        {
            // Relies on the service stored by Inject; _modifier is null if InitializeInScene has
            // not run.
            _deformableTerrainService.UnregisterTerrainModifier(_modifier);
        }

    }
}
