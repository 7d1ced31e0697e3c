/*
 * Sets up deformable-terrain sync for a scene. This happens only in replay mode or when the
 * context flag "Simulator_Algorix_Enabled" is true, and it starts by creating a
 * DeformableTerrainManager. In instructor mode the service binds the remote vehicle's shovel, the
 * main vehicle's bucket and the particle FX to telemetry, and disables local AGX components. It
 * then sends the main vehicle's network ID once, requests the initial terrain status, and
 * registers client handlers that apply initial heights, tile updates and resets through the
 * TerrainManager. In replay mode it sets up the cargo manager and the first replayed vehicle's
 * physics and FX. FinalizeInScene reverses the network setup according to the current mode and
 * disposes the cargo manager.
 */
using NetworkingServer.Network;
using TellaDor.Services;
using System;
using System.Collections.Generic;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using Zenject;
using UnityEngine.Networking;
using VehicleFactory;
using TellaDor.Services.Network.Messages;
using TellaDor.Services.Telemetry;
using System.Linq;
using TellaDor.Configuration;
using TellaDor.SimulatorModes;
using DynamicTerrain.Components;
using AGXUnity;
using TellaDor.Services.Telemetry.ExerciseDatabase;
using TellaDor.Exercises;
using TellaDor.Exceptions;
using TellaDor.Utils;
using VehicleDynamics.Components;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// Class that serves as 'proxy' to launch network operations
    /// </summary>
    public class DeformableTerrainService : MonoService, IDeformableTerrainsOperationsService
    {
        /// <summary>
        /// Assigned in the Unity inspector and exposed read-only through SmallMoundTerrainData.
        /// </summary>
        [SerializeField]
        private TerrainData smallMoundTerrainData;

        [Inject] private readonly ISimulatorModes _simulatorModes;

        [Inject] private readonly IVehicleService _vehicleService;

        [Inject] private readonly IVehicleConfigurationParserService _vehicleConfigurationService;

        [Inject] private readonly IConfiguration _configuration;

        [Inject] private readonly IContextService _contextService;

        [Inject] private readonly DiContainer _diContainer;

        /// <summary>
        /// Optional, so scenes without a replay service still resolve; InitNet checks it before
        /// using it in replay mode.
        /// </summary>
        [Inject(Optional = true)] private readonly ISceneReplayService _replayService;

        [Inject] private readonly ITelemetryService _telemetryService;

        /// <summary>
        /// Set only by InitNet in instructor or replay mode. Otherwise it stays null, which
        /// FinalizeInScene tolerates and GetSceneryCargoManager returns as is.
        /// </summary>
        private SceneryCargoManager _sceneryCargoManager;

        /// <summary>
        /// Terrain manager
        /// </summary>
        public DeformableTerrainManager TerrainManager { get; private set; }

        public TerrainData SmallMoundTerrainData
        {
            get { return smallMoundTerrainData; }
        }

        /// <summary>
        /// Initialize the service by the scene service managers.Usually after a scene with services loaded
        /// </summary>
        public void InitializeInScene(IExerciseConfiguration exerciseConfiguration)
        {
            // Without replay mode or the "Simulator_Algorix_Enabled" context flag, no
            // TerrainManager is created and no network wiring happens, yet the service is still
            // marked ready below.
            if (_simulatorModes.IsReplayMode() || _contextService.GetVariableValue<bool>("Simulator_Algorix_Enabled"))
            {
                TerrainManager = _diContainer.InstantiateComponent<DeformableTerrainManager>(this.gameObject);
                // The manager is initialized before InitNet because the handlers registered there
                // write terrain heights through it.
                TerrainManager.Initialize();

                InitNet();
            }

            // Readiness is raised on both paths, so subscribers waiting on OnServiceReady continue
            // in every mode.
            IsServiceReady = true;
            OnServiceReady?.Invoke(this);
        }

        /// <summary>
        /// Terminate the service from the scene in concern. Dispose all resources and clean the memory
        /// </summary>
        public void FinalizeInScene()
        {
            // NetDispose decides what to unregister from the current mode, mirroring the setup
            // InitNet did for that mode.
            NetDispose();

            if (_sceneryCargoManager.IsNotNull())
                _sceneryCargoManager.Dispose();
        }

        public void OnExerciseEndInScene()
        {
        }

        public ISceneryCargoManager GetSceneryCargoManager()
        {
            return _sceneryCargoManager;
        }

        /// <summary>
        /// DeformableTerrainWrapper and TerrainModifierWrapper call this method and the three below
        /// during the scene flow; in this class these methods take no action.
        /// </summary>
        public void RegisterTerrain(DeformableTerrain terrain)
        {
        }

        public void RegisterTerrainModifier(TerrainModifier modifier)
        {
        }

        public void UnregisterTerrain(DeformableTerrain terrain)
        {
        }

        public void UnregisterTerrainModifier(TerrainModifier modifier)
        {
        }

        /// <summary>
        /// This getter and the three below return null, so callers must check for null before
        /// iterating.
        /// </summary>
        public List<AGXUnity.Model.DeformableTerrain> GetDeformableTerrains()
        {
            return null;
        }

        public ILoadManager GetUserLoadManager()
        {
            return null;
        }

        public List<AGXUnity.Collide.HeightField> GetHeightFields()
        {
            return null;
        }

        public List<UnloadZoneChecker> GetUnloadZoneCheckers()
        {
            return null;
        }

        public void ClearAllParticlesFromDeformableTerrain()
        {
        }

        /// <summary>
        /// Sends the fill percentage to the server as a FILL_BUCKET_PERCENT float message, whether
        /// or not InitNet ran.
        /// </summary>
        public void SetNetBucketPercent(float percent)
        {
            _netService.ClientSendMessageToServer(NetMessageType.FILL_BUCKET_PERCENT, new FloatNetMessage(percent));
        }

        public event EventHandler<TileModifiedEventArgs> TileModifiedTerrain;

        public event EventHandler<ParticlesData> Replay_ParticlesModify;

        #region Network
        [Inject] private readonly INetworkMessageService _netService;
        /// <summary>
        /// Handler ID for MASS_VARIATION, set in SetUpShovelLoadSync and used to unregister the
        /// handler in UnSetupShovelLoadSync.
        /// </summary>
        NetworkMessageID _massVariationMessageId;

        /// <summary>
        /// NetworkID for the Initial status of the scene. This is mandatory to synchronize terrains and particles
        /// </summary>
        NetworkMessageID _initialStatusMessageId;
        /// <summary>
        /// NetworkID for the message that notify the major tile modifications occurred
        /// </summary>
        NetworkMessageID _tileModifiedMessageId;
        /// <summary>
        /// NetworkID for the message that notify a terrain reset
        /// </summary>
        NetworkMessageID _terrainResetMessageId;

        /// <summary>
        /// Holds the most recent tile-modified message after UpdatedStatusReceived has applied it.
        /// </summary>
        private AGXTerrainStatusNetMessage _deformableTerrainStatus;
        /// <summary>
        /// Guards SendNetIdVehicle so that the vehicle network ID is sent at most once per service
        /// instance.
        /// </summary>
        private bool _initialrequest = false;

        private TransformDataCompressor _replayDataCompressor;
        /// <summary>
        /// The null checks in ResetParticlesData and ParticlesPause make those calls do nothing
        /// while _player is null.
        /// </summary>
        private ParticleDataRenderer _player;

        /// <summary>
        /// Filled from the remote vehicle in instructor mode, or from the first replayed vehicle in
        /// replay mode.
        /// </summary>
        private ParticlesFXManager[] _particlesFXManagers;

        /// <summary>
        /// Initialize the netwotking part of the service
        /// </summary>
        private void InitNet()
        {
            //The deformable terrain service needs to treat the modified terrains in a server flow. 

            //If is on the instructor will listen change in the terrain from the simulation.
            if (_simulatorModes.IsInstructorMode())
            {
                // A SceneryCargoManager must be on this GameObject; if GetComponent finds none,
                // the next call throws.
                _sceneryCargoManager = this.GetComponent<SceneryCargoManager>();
                _sceneryCargoManager.InitializedByService(this, _netService, _vehicleService, false, _simulatorModes.Mode, null);
                SetUpShovelLoadSync();
                SetUpBucketLoadSync();
                // Disables the AGX script components on the remote graphic vehicle first, then the
                // mover, particle detector, particle FX and script components of the main vehicle.
                DisableRemoteAGXComponents();
                DisableAGXComponents();

                //Register identity broadcast
                _netService.RegisterServerBroadcastOthers<NetIdentityNetMessage>(NetMessageType.INSTRUCTOR_VEHICLE_NETID);
                // The broadcast handler is registered before the ID is sent; SendNetIdVehicle
                // sends only on its first call.
                SendNetIdVehicle();

                // Asks the server for the full terrain status; InitialStatusReceived, registered
                // just below, handles the reply.
                _netService.ClientSendMessageToServer(NetMessageType.DEFORMABLEMESH_INITIALSTATUS, new EmptyNetMessage());

                //Defines client message handlers for terrain messages
                _initialStatusMessageId = _netService.RegisterClientMessageHandler<AGXTerrainStatusNetMessage>(NetMessageType.DEFORMABLEMESH_INITIALSTATUS, InitialStatusReceived);
                _tileModifiedMessageId = _netService.RegisterClientMessageHandler<AGXTerrainStatusNetMessage>(NetMessageType.DEFORMABLEMESH_TILEMODIFIED, UpdatedStatusReceived);
                _terrainResetMessageId = _netService.RegisterClientMessageHandler<IntNetMessage>(NetMessageType.DEFORMABLEMESH_TERRAINRESET, TerrainResetReceived);

                //Ligamos cada fx de los vehículos con la posibilidad de trazado de optimizaciones y estadísticas
                _particlesFXManagers = _vehicleService.RemoteMotorVehicle.GraphicVehicle.GetComponentsInChildren<ParticlesFXManager>();
                InitializeParticleFXManagersWithTelemetry();
            }

            //If is on the replay will set up the cargo and the replayed vehicle.
            if (_simulatorModes.IsReplayMode())
            {
                // Replay mode sets up the same cargo manager but registers no network handlers and
                // disables no components.
                _sceneryCargoManager = this.GetComponent<SceneryCargoManager>();
                _sceneryCargoManager.InitializedByService(this, _netService, _vehicleService, false, _simulatorModes.Mode, null);

                if (_replayService.IsNotNull())
                {
                    // Only the first replayed graphic vehicle is set up; an empty GraphicVehicles
                    // list makes this index throw.
                    var algry = _replayService.GraphicVehicles[0].GetComponentInChildren<AlgoryxRigidBodies>();
                    if (algry != null)
                    {
                        algry.SetReplayAGXPhysics();
                    }

                    //Ligamos cada fx de los vehículos con la posibilidad de trazado de optimizaciones y estadísticas
                    _particlesFXManagers = _replayService.GraphicVehicles[0].GetComponentsInChildren<ParticlesFXManager>();
                    InitializeParticleFXManagersWithTelemetry();
                }
            }
        }

        private void InitializeParticleFXManagersWithTelemetry()
        {
            // Null entries are skipped, and each remaining manager receives the telemetry service.
            foreach (ParticlesFXManager pfxm in _particlesFXManagers)
            {
                if (pfxm != null)
                {
                    pfxm.InitializeByServicePI(_telemetryService);
                }
            }
        }

        /// <summary>
        /// Destroy the network resources when termianting the service
        /// </summary>
        private void NetDispose()
        {
            // Simulation mode removes only the server-side initial-status handler; replay mode has
            // no network teardown here.
            if (_simulatorModes.IsSimulationMode())
            {
                _netService.UnRegisterServerMessageHandler(NetMessageType.DEFORMABLEMESH_INITIALSTATUS);
            }

            // Instructor mode removes the three terrain handlers by their stored IDs. It then
            // tears down bucket and shovel sync, and the shovel teardown also removes the
            // mass-variation handler.
            if (_simulatorModes.IsInstructorMode())
            {
                _netService.UnRegisterClientMessageHandler(_initialStatusMessageId);
                _netService.UnRegisterClientMessageHandler(_tileModifiedMessageId);
                _netService.UnRegisterClientMessageHandler(_terrainResetMessageId);
                UnSetUpBucketLoadSync();
                UnSetupShovelLoadSync();
            }

            // Stops every coroutine started on this MonoBehaviour, in all modes.
            StopAllCoroutines();
        }

        private void SetMassVariations(BaseNetMessage message)
        {
            // The handler is registered for FloatNetMessage, so the cast is expected to succeed;
            // any other message type would give null and throw on value.
            FloatNetMessage netMessage = message as FloatNetMessage;
            MotorVehicle graphicVehicle = _vehicleService.RemoteMotorVehicle.GraphicVehicle;
            var particlesDetectors = graphicVehicle.GetComponentsInChildren<AGXParticlesDetector>();
            foreach (AGXParticlesDetector particlesDetector in particlesDetectors)
            {
                // Every AGXParticlesDetector under the remote graphic vehicle receives the same
                // mass value.
                particlesDetector.CallOnMassVariation(netMessage.value);
            }
        }

        #endregion

        #region Particles Inyection for Shooting
        public void ApplyMessageDataToParticles(ParticlesData data, TransformDataCompressor compressor)
        {
        }
        #endregion

        #region Terrain Tile Modifications
        /// <summary>
        /// Notify the network data to send an update notification of a single tile
        /// </summary>
        /// <param name="tileindex"></param>
        public void NetNotifyMeshTileModified(int terrainId, int tileindex = 0)
        {
        }
        #endregion

        #region Terrain Notifications
        /// <summary>
        /// Defines the trasnform or local terrain identity for the provided vehicle, so the instructor can identify the terrain from replays
        /// </summary>
        private void SendNetIdVehicle()
        {
            if (!_initialrequest)
            {
                // The ID comes from the NetworkIdentity on the main vehicle, not from the remote
                // vehicle whose components are bound elsewhere.
                var vehicleIdentity = _vehicleService.MainVehicle.GetComponentInVehicle<NetworkIdentity>();
                var netid = vehicleIdentity.netId;
                _netService.ClientSendMessageToServer(NetMessageType.INSTRUCTOR_VEHICLE_NETID, new NetIdentityNetMessage(netid));
                _initialrequest = true; //Avoids sending more than once
            }
        }

        /// <summary>
        /// Receives the initial status of the terrain procedding from the deformable mesh notification system
        /// </summary>
        /// <param name="message"></param>
        private void InitialStatusReceived(BaseNetMessage message)
        {
            AGXTerrainStatusNetMessage netMessage = message as AGXTerrainStatusNetMessage;

            // The initial status arrives compressed and is decompressed into TerrainVertex entries
            // before heights are set on the terrain that has the message's ID.
            List<TerrainVertex> modifiedVertices = DeformableTerrainManager.DecompressModifiedVertices(netMessage.Data.modifiedVertices);

            TerrainManager.SetTerrainHeights(netMessage.Data.terrainId, modifiedVertices);
        }

        /// <summary>
        /// Processes the update notification that the deformable mesh has send after some modifications
        /// </summary>
        /// <param name="message"></param>
        private void UpdatedStatusReceived(BaseNetMessage message)
        {
            _deformableTerrainStatus = message as AGXTerrainStatusNetMessage;
            SetDeformableTerrainStatus(_deformableTerrainStatus);
        }

        /// <summary>
        /// Processes the terrain reset presceding from the deformable mesh notificatio system
        /// </summary>
        /// <param name="message"></param>
        private void TerrainResetReceived(BaseNetMessage message)
        {
            IntNetMessage netMesssage = message as IntNetMessage;
            // A non-negative value names one terrain, so 2 resets terrain 2; -1 or any other
            // negative value resets every terrain.
            if (netMesssage.value >= 0)
            {
                TerrainManager.ResetTerrainHeights(netMesssage.value);
            }
            else
            {
                TerrainManager.ResetAllTerrainHeights();
            }
        }

        /// <summary>
        /// Sets the local terrain to the status defined between the realtime and the simulation engines
        /// </summary>
        /// <param name="deformableTerrainStatus"></param>
        private void SetDeformableTerrainStatus(AGXTerrainStatusNetMessage deformableTerrainStatus)
        {
            // Unlike InitialStatusReceived, this passes the still-compressed vertex data straight
            // to the manager.
            TerrainManager.SetModifiedVertices(deformableTerrainStatus.Data.terrainId, deformableTerrainStatus.Data.modifiedVertices);
        }

        #region BucketManager
        private void SetUpShovelLoadSync()
        {
            // The shovel descriptor and manager come from the remote vehicle's graphic vehicle,
            // and only the first shovel is bound.
            ShovelDescriptor shovelDescriptor = this._vehicleService.RemoteMotorVehicle.GetComponentInGraphicVehicle<ShovelDescriptor>();
            ShovelManager shovelManager = _vehicleService.RemoteMotorVehicle.GraphicVehicle.GetComponentInChildren<ShovelManager>();
            if (shovelManager != null)
            {
                shovelManager.InitializedByService(shovelDescriptor.shovels[0], true,
                   _simulatorModes.Mode);
            }

            // This is registered even when no ShovelManager exists, so the mass-variation handler
            // is live whenever instructor mode ran InitNet.
            _massVariationMessageId = _netService.RegisterClientMessageHandler<FloatNetMessage>(NetMessageType.MASS_VARIATION, SetMassVariations);
        }

        private void UnSetupShovelLoadSync()
        {
            var shovelDescriptor = this._vehicleService.RemoteMotorVehicle.GetComponentInGraphicVehicle<ShovelDescriptor>();
            ShovelManager shovelManager = _vehicleService.RemoteMotorVehicle.GraphicVehicle.GetComponentInChildren<ShovelManager>();
            if (shovelManager != null)
            {
                shovelManager.Dispose();
                shovelManager.Shutdown();
            }

            _netService.UnRegisterClientMessageHandler(_massVariationMessageId);
        }

        private void SetUpBucketLoadSync()
        {
            // Bucket sync uses the main vehicle, whereas shovel sync uses the remote graphic
            // vehicle.
            BucketManager bucketManager = _vehicleService.MainVehicle.GetComponentInVehicle<BucketManager>();
            if (bucketManager != null)
            {
                // The initial load share comes from the parsed vehicle settings and is handed to
                // the bucket manager below.
                float loadPercentage = _vehicleConfigurationService.MotorVehicleParsedSettings.loadPercentage;
                BonesSandPlaneDescriptor bonesSandPlane = _vehicleService.MainVehicle.Model3D.GetComponentInChildren<BonesSandPlaneDescriptor>();

                if (bonesSandPlane != null)
                {
                    // The sand-plane bone root is linked only when the model has a
                    // BonesSandPlaneDescriptor.
                    bucketManager.DynamicSandPilesBonesRoot = bonesSandPlane.SandPlanesRootBone;
                }

                var bucketEmptyAreas = _vehicleService.MainVehicle.GetComponentInVehicle<BucketAreasManager>();
                var emptyParticleGenerator = _vehicleService.MainVehicle.Model3D.GetComponentInChildren<EmptyingParticleGenerator>();

                // The generator is linked to the bucket manager, and the bucket areas to the
                // generator, only when both components were found.
                if (bucketEmptyAreas != null && emptyParticleGenerator != null && bucketManager!=null)
                {
                    emptyParticleGenerator.bucketManager = bucketManager;
                    bucketEmptyAreas.emptyingParticlesGenerator = emptyParticleGenerator;
                }

                bucketManager.InitializedByService(_simulatorModes.Mode, _configuration, loadPercentage, false, false);
            }
        }

        private void UnSetUpBucketLoadSync()
        {
            BucketManager bucketManager = _vehicleService.MainVehicle.GetComponentInVehicle<BucketManager>();
            if (bucketManager != null)
            {
                // Only the BucketManager is shut down; the links made during setup are left as
                // they are.
                bucketManager.Shutdown();
            }
        }

        private void DisableRemoteAGXComponents()
        {
            ScriptComponent[] scriptComponents = _vehicleService.RemoteMotorVehicle.GraphicVehicle.GetComponentsInChildren<ScriptComponent>();
            foreach (ScriptComponent scriptComponent in scriptComponents)
            {
                // Every AGXUnity ScriptComponent below the remote graphic vehicle is disabled, not
                // destroyed.
                scriptComponent.enabled = false;
            }
        }

        private void DisableAGXComponents()
        {
            AGXBodyMover bodyMover = _vehicleService.MainVehicle.GetComponentInVehicle<AGXBodyMover>();
            if (bodyMover != null)
            {
                bodyMover.enabled = false;
            }

            BucketParticlesDetector bucketParticleDetector = _vehicleService.MainVehicle.GetComponentInVehicle<BucketParticlesDetector>();
            if (bucketParticleDetector != null)
            {
                bucketParticleDetector.enabled = false;
            }

            EmptyingParticleGenerator ep = _vehicleService.MainVehicle.GetComponentInVehicle<EmptyingParticleGenerator>();
            if (ep!=null)
            {
                // The generator stays enabled, but its particle FX flag is turned off.
                ep.fxPaticlesEnable = false;
            }

            // Last, every ScriptComponent on the main vehicle is disabled as well.
            var scriptcomponents = _vehicleService.MainVehicle.GetComponentsInVehicle<ScriptComponent>();

            foreach (var scriptcomponent in scriptcomponents)
            {
                scriptcomponent.enabled = false;
            }
        }
        #endregion
        #endregion

        #region Base class members
        /// <summary>
        /// Raised from InitializeInScene once the service has marked itself ready.
        /// </summary>
        public override event ServiceReady OnServiceReady;
        #endregion

        #region Noptimized replay terrains
        public void RestoreTerrainInitialStatus()
        {
        }

        public void ResetParticlesData()
        {
            if (_player != null)
            {
                _player.ClearData();
            }
        }

        public void ParticlesPause(bool enable)
        {
            if (_player != null)
            {
                _player.Pause = enable;
            }
        }
        #endregion

        #region Replay Terrains
        public override string ServiceName
        {
            get
            {
                return "DeformableTerrainService";
            }
        }

        public void ApplyReplayMessageDataToTerrain(int terrainId, int[] compressedData)
        {
        }

        public void ApplyReplayMessageDataToParticles(ParticlesData data)
        {
            // Forwards replay particle data together with the replay compressor.
            ApplyMessageDataToParticles(data, _replayDataCompressor);
        }

        public void NotifyTileModified(int terrainId, int tileindex)
        {
        }
        #endregion

        public event System.Action IsVehiclePoolReady;
        public override event ServiceInitializationFailed OnServiceFailed;

        /// <summary>
        /// Event arguments to notify major terrain changes
        /// </summary>
        public class TileModifiedEventArgs : EventArgs
        {
            /// <summary>
            /// Compressed vertex data for the modified tiles, held exactly as given to the
            /// constructor.
            /// </summary>
            public int[] VertexesCompressed;

            public TileModifiedEventArgs(int[] vertexesCompressed)
            {
                VertexesCompressed = vertexesCompressed;
            }

            ~TileModifiedEventArgs()
            {
                VertexesCompressed = null;
            }
        }
    }
}
