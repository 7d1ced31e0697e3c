/*
 * Registers the DeformableTerrain on the same GameObject with the deformable-terrain service when
 * the scene initializes, and unregisters it when the scene finalizes, through the orchestrator's
 * scene flow. Zenject supplies the orchestrator and the service. An inactive object skips
 * subscription entirely, and training-manager mode skips registration.
 */
using DynamicTerrain.Components;
using NetworkingServer.Network;
using TellaDor.SimulatorModes;
using TellaDor.Services;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace TellaDor.Services.DeformableTerrains
{
    [RequireComponent(typeof(MultiTag))]
    [RequireComponent(typeof(DeformableTerrain))]
    public class DeformableTerrainWrapper : MonoBehaviour, IInitializeInScene, IFinalizeInScene
    {
        /// <summary>
        /// Is it initialized
        /// </summary>
        [HideInInspector]
        public bool isInitialized;

        /// <summary>
        /// Link the terrain by id
        /// </summary>
        [HideInInspector]
        public int Id;
        private IDeformableTerrainsOperationsService _deformableTerrainService;
        private DeformableTerrain _defTerrain;

        /// <summary>
        /// Injected as a field, which Zenject fills before it calls the Inject method, so the field
        /// is set by the time InitializeInScene runs.
        /// </summary>
        [Inject] private ISimulatorModes simMode;

        [Inject]
        private void Inject(IOrchestrator orchestrator, IDeformableTerrainsOperationsService service)
        {

            // The check happens at injection time: an inactive or disabled object never stores the
            // service or subscribes, so it gets no scene-flow calls even if it is enabled later.
            if (!this.isActiveAndEnabled)
            {
                return;
            }

            this._deformableTerrainService = service;
            SubscribeToFlow(orchestrator);
        }

        // -------------------------- FLOW METHODS ---------------------------

        public void SubscribeToFlow(IOrchestrator orchestrator)
        {
            orchestrator.SubscribeInitializeInScene(this);
            orchestrator.SubscribeFinalizeInScene(this);
        }

        public void InitializeInScene()
        {
            //ALR-309 Dont linke the deformable terrain when simulator is executed in traning mode
            if (simMode.IsTrainingManagerMode())
            {
                return;
            }

            if (this._deformableTerrainService == null)
            {
                Debug.LogError("Deformable Terrain Service is null. Terrain cannot be initialized");
                return;
            }
            _defTerrain = this.GetComponent<DeformableTerrain>();
            _deformableTerrainService.RegisterTerrain(_defTerrain);
        }

        public void FinalizeInScene()
        {
            // When InitializeInScene returned early, _defTerrain is still null, and that null is
            // passed to the service.
            _deformableTerrainService.UnregisterTerrain(_defTerrain);
        }
    }
}
