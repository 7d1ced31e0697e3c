/*
 * Collects the scene's AGX deformable terrains, height fields and unload zone checkers, applies
 * particle settings from configuration, and binds the vehicles' shovels, bucket managers and
 * particle detectors to those terrains according to the simulator mode. InitializeInScene must run
 * first: it creates the DeformableTerrainManager and then sets up networking, which
 * FinalizeInScene later unregisters. In Simulator mode the service acts as server for one
 * instructor connection. It sends that connection a snapshot of every terrain, then streams
 * batched, compressed vertex changes, terrain resets and bucket mass variations to it. In
 * Instructor mode it announces its vehicle's network id, requests the snapshot and applies
 * received heights and resets to its own terrains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using agxTerrain;
using AGXUnity;
using AGXUnity.Collide;
using AGXUnity.Model;
using TellaDor.Configuration;
using TellaDor.GUI.Messages;
using TellaDor.Services.Algoryx;
using TellaDor.Services.Network;
using TellaDor.Services.Network.Messages;
using TellaDor.Vehicles;
using TrainingSystem.MonoBehaviours;
using UnityEngine;
using UnityEngine.Networking;
using VehicleDynamics;
using VehicleFactory;
using Zenject;
using VehicleDynamics.Components;
using DeformableTerrain = DynamicTerrain.Components.DeformableTerrain;
using TerrainModifier = DynamicTerrain.Components.TerrainModifier;

namespace TellaDor.Services.DeformableTerrains
{
    public class DeformableTerrainAGXService : MonoService, IDeformableTerrainsOperationsService
    {
        [SerializeField]
        private UnityEngine.TerrainData smallMoundTerrainData;

        /// <summary>
        /// Filled by Resolve through injection before InitializeInScene reads them; the mode picks
        /// both the setup branch and the network role.
        /// </summary>
        private TellaDor.SimulatorModes.Mode _simulatorMode;
        private IVehicleService _vehicleService;
        private IVehicleConfigurationParserService _vehicleConfigurationService;
        private IConfiguration _configuration;
        private ISceneReplayService _replayService;
        private ITrainingManagerSceneService _tmService;

        /// <summary>
        /// Taken from this GameObject in Simulator mode (InitializeInScene) and Instructor mode
        /// (InitNet); it stays null in Replay mode.
        /// </summary>
        private SceneryCargoManager sceneryCargoManager;
        /// <summary>
        /// Assigned only in Simulator mode, so GetUserLoadManager returns null in the other modes.
        /// </summary>
        private ILoadManager userLoadManager;

        /// <summary>
        /// These lists are null until InitializeInScene fills them with the scene's active objects
        /// of each type.
        /// </summary>
        private List<AGXUnity.Model.DeformableTerrain> _deformableTerrains;
        private List<HeightField> _heightFields;
        private List<UnloadZoneChecker> _unloadZoneChecker;
        /// <summary>
        /// Comes from the main vehicle in Simulator mode, the remote graphic vehicle in Instructor
        /// mode and the first replay graphic vehicle in Replay mode.
        /// </summary>
        private ShovelDescriptor _shovelDescriptor;
        private ParticlesFXManager[] _particlesFXManagers;
        private BucketManager bucketManagerPI;

        public event Action IsVehiclePoolReady;

        public override event ServiceReady OnServiceReady;
        public override event ServiceInitializationFailed OnServiceFailed;
        public event EventHandler<DeformableTerrainService.TileModifiedEventArgs> TileModifiedTerrain;
        public override string ServiceName => "DeformableTerrainAGXService";
        [Inject]
        private DiContainer diContainer;
        [Inject]
        private INetworkMessageService netMessageService;
        /// <summary>
        /// Optional binding, so Zenject leaves this null when no collisions service is bound.
        /// </summary>
        [InjectOptional]
        private IAlgoryxCollisionsService _collisionsService;

        [Inject]
        private INetworkService netService;
        /// <summary>
        /// Ids returned when client handlers are registered, kept so the same handlers can be
        /// unregistered in NetDispose and OnClientDisconnected.
        /// </summary>
        private NetworkMessageID initialStatusMessageId;
        private NetworkMessageID tileModifiedMessageId;
        private NetworkMessageID terrainResetMessageId;
        private NetworkMessageID _fillBucketPercentMessageId;
        public UnityEngine.TerrainData SmallMoundTerrainData { get { return smallMoundTerrainData; } }

        /// <summary>
        /// Set after the first SendNetIdVehicle so the vehicle id is sent to the server only once
        /// per instance.
        /// </summary>
        private bool _initialrequest;
        AGXTerrainStatusNetMessage deformableTerrainStatus;
        /// <summary>
        /// The single instructor connection that asked for the initial status; terrain updates,
        /// resets and mass variations go only to it, and a disconnect clears it.
        /// </summary>
        private NetworkConnection clientConnection;
        public DeformableTerrainManager TerrainManager { get; private set; }

        /// <summary>
        /// Zenject method injection; the simulator mode enum is copied once here, so later mode
        /// changes are not seen by this service.
        /// </summary>
        [Inject]
        public void Resolve(IVehicleService vehicleService, TellaDor.SimulatorModes.ISimulatorModes simulatorModes, IVehicleConfigurationParserService parser, IConfiguration configuration, [InjectOptional] ISceneReplayService replayService, ITrainingManagerSceneService tmService)
        {
            _vehicleService = vehicleService;
            _simulatorMode = simulatorModes.Mode;
            _vehicleConfigurationService = parser;
            _configuration = configuration;
            _replayService = replayService;
            _tmService = tmService;
        }


        /// <summary>
        /// Builds everything in a fixed order: scene lookups, terrain properties, ditches,
        /// mode-specific vehicle wiring, the terrain manager, networking, and finally the ready
        /// flag and event.
        /// </summary>
        public void InitializeInScene(IExerciseConfiguration exerciseConfiguration)
        {
            // On a duplicate instance the failure event is raised with codes 19 and 1 and the
            // method returns before any state is set.
            if (CheckInstance())
            {
                this.OnServiceFailed?.Invoke(this, 19, 1, $"Service {ServiceName} has been instanced twice");
                return;
            }

            // The lists must be filled first, since terrain properties, ditches and every vehicle
            // wiring step read _deformableTerrains.
            _deformableTerrains = new List<AGXUnity.Model.DeformableTerrain>(FindObjectsOfType<AGXUnity.Model.DeformableTerrain>());
            _heightFields = new List<HeightField>(FindObjectsOfType<HeightField>());
            _unloadZoneChecker = new List<UnloadZoneChecker>(FindObjectsOfType<UnloadZoneChecker>());

            // Set particle size from configuration
            float particleSize = float.Parse(_configuration.GetValue("Configuration_ParticleSize").Replace(',', '.'), CultureInfo.InvariantCulture);
            // bool.Parse accepts "true" or "false" in any letter case and throws on anything else.
            bool createParticles = bool.Parse(_configuration.GetValue("Configuration_Create_Particles_Enabled"));

            SetDeformableTerrainProperties(particleSize, createParticles);
            InitializeDitches();


            if (_simulatorMode == SimulatorModes.Mode.Simulator)
            {
                _shovelDescriptor = _vehicleService.MainVehicle.GetComponentInVehicle<ShovelDescriptor>();
                userLoadManager = _vehicleService.MainVehicle.GetComponentInVehicle<ILoadManager>();
                
                float loadPercentage = _vehicleConfigurationService.MotorVehicleParsedSettings.loadPercentage;
                
                // Every shovel's sand mesh starts hidden.
                foreach (ShovelParameters item in _shovelDescriptor.shovels)
                {
                    item.SandAmountGO.SetActive(false);
                }

                // Shovels are registered on every terrain before the bucket and shovel managers
                // receive those terrains.
                AddShovelReferencesToDeformableTerrains();
                AddDeformableTerrainsReferencesInSIM(loadPercentage); // Initialize in DeformableTerrainManager
                // SceneryCargoManager must sit on the same GameObject as this service.
                sceneryCargoManager = GetComponent<SceneryCargoManager>();
                sceneryCargoManager.InitializedByService(this, null, _vehicleService, true, _simulatorMode, _tmService);

                _particlesFXManagers = _vehicleService.MainVehicle.GetComponentsInVehicle<ParticlesFXManager>();
                foreach (ParticlesFXManager item in _particlesFXManagers)
                {
                    item?.InitializeByServiceSIM();
                }
            }
            else if (_simulatorMode == SimulatorModes.Mode.Instructor)
            {
                // The instructor wires the graphic copy of the remote vehicle, not a physics
                // vehicle.
                _shovelDescriptor = _vehicleService.RemoteMotorVehicle.GetComponentInGraphicVehicle<ShovelDescriptor>();
                float loadPercentage = _vehicleConfigurationService.MotorVehicleParsedSettings.loadPercentage;
                AddShovelReferencesToDeformableTerrains();
                AddDeformableTerrainsReferencesInPI(loadPercentage); // Initialize in DeformableTerrainManager
            }
            else if (_simulatorMode == SimulatorModes.Mode.Replay)
            {
                // Replay only registers shovels on the terrains; no managers, cargo or particle
                // effects are set up.
                _shovelDescriptor = _replayService.GraphicVehicles[0].GetComponentInChildren<ShovelDescriptor>();
                AddShovelReferencesToDeformableTerrains();

            }

            // Created through the container so its injections resolve; it must exist before
            // InitNet, because the network handlers registered there use it.
            TerrainManager = diContainer.InstantiateComponent<DeformableTerrainManager>(gameObject);
            TerrainManager.Initialize();
            InitNet();
            // The service reports ready only after networking has been set up.
            this.IsServiceReady = true;
            this.OnServiceReady?.Invoke(this);
        }


        #region Deformable Terrain Initialization

        /// <summary>
        /// For each terrain with a native AGX object, assigns the user vehicle's deformable
        /// material (plus trench settings when enabled), then sets soil particle size scaling and
        /// particle creation on the native properties.
        /// </summary>
        private void SetDeformableTerrainProperties(float size, bool createParticles)
        {
            if (_deformableTerrains == null || _deformableTerrains.Count <= 0)
                return;

            foreach (AGXUnity.Model.DeformableTerrain dterrain in _deformableTerrains)
            {
                // Terrains without a native object are skipped entirely, including the particle
                // settings.
                if (dterrain.Native == null)
                    continue;

                // Configurar propiedades de trinchera
                AGXVehicleParametersData vehicleParams = _vehicleConfigurationService.UserVehicle.AGXVehicleParameters;
                if (vehicleParams != null)
                {
                    dterrain.TerrainMaterial = vehicleParams.DeformableTerrainMaterial;

                    // Configurar propiedades específicas de trinchera si está habilitado
                    if (vehicleParams.EnableMaterialTrenchProperties)
                    {
                        // Runs only after the vehicle's material has been assigned to this
                        // terrain.
                        SetMaterialTrenchProperties(dterrain);
                    }
                }


                TerrainProperties terrainProperties = dterrain.GetProperties();
                terrainProperties.setSoilParticleSizeScaling(size);
                terrainProperties.setCreateParticles(createParticles);
            }
        }



        // Each excavation of the scene starts on the terrain whose area holds it
        private void InitializeDitches()
        {
            // Scans every MonoBehaviour in the scene and keeps those implementing IDitch.
            foreach (MonoBehaviour ditch in FindObjectsOfType<MonoBehaviour>().Where(behaviour => behaviour is IDitch))
            {
                AGXUnity.Model.DeformableTerrain holder = _deformableTerrains.FirstOrDefault(dterrain =>
                {
                    // Height is ignored; the ditch must lie within the terrain's x and z extent
                    // from its origin. With a terrain at (100,0,200) of size 50×50, a ditch at
                    // (120,5,260) gives local (20,5,60), and z 60 > 50, so that terrain does not
                    // hold it.
                    Vector3 local = ditch.transform.position - dterrain.transform.position;
                    return local.x >= 0 && local.z >= 0 && local.x <= dterrain.TerrainData.size.x && local.z <= dterrain.TerrainData.size.z;
                });
                // Of overlapping terrains the first in the list wins; a ditch outside all terrains
                // is left uninitialized.
                if (holder != null)
                {
                    ((IDitch)ditch).InitializeDitch(holder);
                }
            }
        }

        /// <summary>
        /// Removes every soil particle from each found terrain; it does nothing before
        /// initialization or when no terrain was found.
        /// </summary>
        public void ClearAllParticlesFromDeformableTerrain()
        {
            if (_deformableTerrains == null || _deformableTerrains.Count <= 0)
                return;

            foreach (AGXUnity.Model.DeformableTerrain dterrain in _deformableTerrains)
            {
                dterrain.Native.clearAllSoilParticles();
            }
        }



        /// <summary>
        /// Wires both the remote graphic vehicle and the local main vehicle. Bucket managers and
        /// particle detectors get only the first terrain, while shovel managers get the first
        /// shovel and the whole terrain list.
        /// </summary>
        private void AddDeformableTerrainsReferencesInPI(float initLoadPercentage)
        {
            if (_deformableTerrains == null || _deformableTerrains.Count <= 0)
                return;

            IRemoteVehicleHelper remoteMotorVehicle = _vehicleService.RemoteMotorVehicle;
            IUserVehicle motorVehicle = _vehicleService.MainVehicle;
            BucketManager remoteBucketManager = remoteMotorVehicle.GraphicVehicle.GetComponentInChildren<BucketManager>();
            ShovelManager remoteShovelManager = remoteMotorVehicle.GraphicVehicle.GetComponentInChildren<ShovelManager>();
            AGXParticlesDetector remoteParticleDetector = remoteMotorVehicle.GraphicVehicle.GetComponentInChildren<AGXParticlesDetector>();
            ParticlesFXManager[] remoteParticlesFXManagers = remoteMotorVehicle.GraphicVehicle.GetComponentsInChildren<ParticlesFXManager>();

            // Null-conditional calls skip any component the vehicle lacks.
            remoteBucketManager?.InitializedByService(_deformableTerrains[0], _simulatorMode, _configuration, initLoadPercentage, false, false);
            remoteShovelManager?.InitializedByService(_shovelDescriptor.shovels[0], _deformableTerrains, true, _simulatorMode);
            remoteParticleDetector?.SetDeformableTerrain(_deformableTerrains[0]);

            BucketManager motorBucketManager = motorVehicle.GetComponentInVehicle<BucketManager>();
            ShovelManager motorShovelManager = motorVehicle.GetComponentInVehicle<ShovelManager>();
            AGXParticlesDetector motorParticleDetector = motorVehicle.GetComponentInVehicle<AGXParticlesDetector>();
            motorBucketManager?.InitializedByService(_deformableTerrains[0], _simulatorMode, _configuration, initLoadPercentage, false, true);
            motorShovelManager?.InitializedByService(_shovelDescriptor.shovels[0], _deformableTerrains, false, _simulatorMode);
            if (motorParticleDetector != null)
            {
                motorParticleDetector.SetDeformableTerrain(_deformableTerrains[0]);
            }
            return;
        }

        /// <summary>
        /// In Simulator mode, every particle detector on the main vehicle is pointed at the first
        /// terrain, and the blade mass detector receives the full terrain list.
        /// </summary>
        private void AddDeformableTerrainsReferencesInSIM(float initLoadPercentage)
        {
            if (_deformableTerrains == null || _deformableTerrains.Count <= 0)
                return;

            BucketManager motorBucketManager = _vehicleService.MainVehicle.GetComponentInVehicle<BucketManager>();
            ShovelManager motorShovelManager = _vehicleService.MainVehicle.GetComponentInVehicle<ShovelManager>();
            AGXParticlesDetector[] motorParticleDetector = _vehicleService.MainVehicle.GetComponentsInVehicle<AGXParticlesDetector>();
            VehicleDynamics.BladeMassDetector bladeMassDetector = _vehicleService.MainVehicle.GetComponentInVehicle<VehicleDynamics.BladeMassDetector>();
            motorBucketManager?.InitializedByService(_deformableTerrains[0], _simulatorMode, _configuration, initLoadPercentage, false, false);

            motorShovelManager?.InitializedByService(_shovelDescriptor.shovels[0], _deformableTerrains, false, _simulatorMode);
            bladeMassDetector?.InitializedByService(_deformableTerrains);
            foreach (AGXParticlesDetector AGXparticleDetector in motorParticleDetector)
            {
                AGXparticleDetector?.SetDeformableTerrain(_deformableTerrains[0]);
            }
        }

        /// <summary>
        /// Adds every shovel to every terrain, so two terrains and three shovels make six Add
        /// calls.
        /// </summary>
        private void AddShovelReferencesToDeformableTerrains()
        {
            // With a null descriptor the lifted comparison null > 0 is false, so that case also
            // reaches the error log.
            if (_shovelDescriptor?.shovels.Length > 0 && _deformableTerrains.Count > 0)
            {
                foreach (AGXUnity.Model.DeformableTerrain dt in _deformableTerrains)
                {
                    foreach (ShovelParameters shovelParameter in _shovelDescriptor.shovels)
                    {
                        dt.Add(shovelParameter.deformableTerrainShovel);
                        print("ShovelManagerInitializer: Shovel added " + shovelParameter.deformableTerrainShovel);
                    }
                }
            }
            else Debug.LogError("DeformableTerrainAGXService: Shovel not found at shovelDescriptor or not found DeformableTerrain.");
        }


        /// <summary>
        /// Changes the native terrain material's repose angle delta and the terrain's compaction
        /// for one terrain.
        /// </summary>
        private void SetMaterialTrenchProperties(AGXUnity.Model.DeformableTerrain dterrain)
        {
            dterrain.Native.getTerrainMaterial().getBulkProperties().setDeltaReposeAngle(0.2617993950843811);
            dterrain.Native.setCompaction(1.05);
        }

        #endregion

        /// <summary>
        /// Network handlers are removed first; the cargo manager is null in Replay mode, hence the
        /// check.
        /// </summary>
        public void FinalizeInScene()
        {
            NetDispose();
            if (ObjectUtil.IsNotNull(sceneryCargoManager))
                sceneryCargoManager.Dispose();
        }

        public void OnExerciseEndInScene() { }

        public ISceneryCargoManager GetSceneryCargoManager()
        {
            return sceneryCargoManager;
        }
        public ILoadManager GetUserLoadManager()
        {
            return userLoadManager;
        }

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

        public void NetNotifyMeshTileModified(int zoneid, int tileindex)
        {
        }

        public void ApplyReplayMessageDataToTerrain(int zoneID, int[] compressedData)
        {
        }

        public void ApplyReplayMessageDataToParticles(ParticlesData data)
        {
        }

        public void RestoreTerrainInitialStatus()
        {
        }


        public void ResetParticlesData()
        {
        }

        public void ParticlesPause(bool enable)
        {
        }

        public void NotifyTileModified(int zoneid, int tileindex)
        {
        }


        /// <summary>
        /// Returns the list field itself, so callers share it; the result is null before
        /// InitializeInScene.
        /// </summary>
        public List<AGXUnity.Model.DeformableTerrain> GetDeformableTerrains()
        {
            return _deformableTerrains;
        }

        public List<HeightField> GetHeightFields()
        {
            return _heightFields;
        }

        public List<UnloadZoneChecker> GetUnloadZoneCheckers()
        {
            return _unloadZoneChecker;
        }

        public event EventHandler<ParticlesData> Replay_ParticlesModify;

        #region Net Addon for Mounds

        public int heightPrecisionOnNet = 1000;
        /// <summary>
        /// Terrain id of the last batch actually sent.
        /// </summary>
        private int _terrainID;
        private AGXParticlesDetector[] _particleDetectors;
        /// <summary>
        /// Replaced from configuration in Simulator mode; it is also the pause after each sent
        /// batch. A value of zero or less keeps the initial-status handler unregistered, so no
        /// client subscribes and nothing is streamed.
        /// </summary>
        [SerializeField] private float sendInterval = 0.1f;
        /// <summary>
        /// Compressed batches larger than this are dropped with an error instead of being sent.
        /// </summary>
        [SerializeField] private int verticesMaxByteSize = 8000;
        /// <summary>
        /// Keyed by grid coordinates, so repeated changes to one vertex in a batch keep only the
        /// latest height: (3,4)→1.2 then (3,4)→1.1 leaves a single entry of 1.1.
        /// </summary>
        private readonly Dictionary<(int x, int y), float> pendingVertices = new();
        /// <summary>
        /// -1 means no batch is pending; otherwise it is the terrain that the pending vertices
        /// belong to.
        /// </summary>
        private int pendingVerticesLastTerrainID = -1;

        BucketManager _piBucketManager;
        /// <summary>
        /// Registered with the collisions service when the instructor vehicle is wired, and
        /// deregistered in NetDispose.
        /// </summary>
        private RigidBody _instructorRb;


        /// <summary>
        /// Simulator mode registers server handlers; Instructor mode registers client handlers and
        /// asks for the snapshot; Replay mode sets up no networking.
        /// </summary>
        private void InitNet()
        {
            if (_simulatorMode == SimulatorModes.Mode.Simulator)
            {
                netMessageService.RegisterServerMessageHandler(NetMessageType.INSTRUCTOR_VEHICLE_NETID, ReceiveNetIdVehicle);
                sendInterval = float.Parse(_configuration.GetValue("Configuration_Terrain_Send_Interval").Replace(',', '.'), CultureInfo.InvariantCulture);

                if (sendInterval > 0f)
                {
                    netMessageService.RegisterServerMessageHandler(NetMessageType.DEFORMABLEMESH_INITIALSTATUS, InitialStatusRequested);
                }
                SetUpSendMassVariation();
                // Removed again in NetDispose.
                netService.OnClientDisconnected += OnClientDisconnected;
            }
            else if (_simulatorMode == SimulatorModes.Mode.Instructor)
            {
                // Unlike the Simulator branch, the instructor's cargo manager receives the message
                // service.
                sceneryCargoManager = GetComponent<SceneryCargoManager>();
                sceneryCargoManager.InitializedByService(this, netMessageService, _vehicleService, false, _simulatorMode);

                netMessageService.RegisterServerBroadcastOthers<NetIdentityNetMessage>(NetMessageType.INSTRUCTOR_VEHICLE_NETID);
                // The vehicle id goes first so the server can wire this vehicle; then the empty
                // request asks for the terrain snapshot.
                SendNetIdVehicle();
                netMessageService.ClientSendMessageToServer(NetMessageType.DEFORMABLEMESH_INITIALSTATUS, new EmptyNetMessage());

                // Handler ids are stored so NetDispose can remove exactly these registrations.
                initialStatusMessageId = netMessageService.RegisterClientMessageHandler<AGXTerrainStatusNetMessage>(NetMessageType.DEFORMABLEMESH_INITIALSTATUS, InitialStatusReceived);
                tileModifiedMessageId = netMessageService.RegisterClientMessageHandler<AGXTerrainStatusNetMessage>(NetMessageType.DEFORMABLEMESH_TILEMODIFIED, UpdatedStatusReceived);
                terrainResetMessageId = netMessageService.RegisterClientMessageHandler<IntNetMessage>(NetMessageType.DEFORMABLEMESH_TERRAINRESET, TerrainResetReceived);
            }
        }

        /// <summary>
        /// Mirrors InitNet for the same mode.
        /// </summary>
        private void NetDispose()
        {
            if (_simulatorMode == SimulatorModes.Mode.Simulator)
            {
                netMessageService.UnRegisterServerMessageHandler(NetMessageType.INSTRUCTOR_VEHICLE_NETID);
                netMessageService.UnRegisterServerMessageHandler(NetMessageType.DEFORMABLEMESH_INITIALSTATUS);
                TerrainManager.UnsubscribeFromTerrainUpdates(HandleOnTerrainModified, HandleOnTerrainReset, HandleOnTerrainModificationsStopped);
                if (_instructorRb != null) _collisionsService.DesregisterDynamicRigidBody(_instructorRb);
                if (ObjectUtil.IsNotNull(netService)) netService.OnClientDisconnected -= OnClientDisconnected;

                if (_particleDetectors != null)
                {
                    foreach (var detector in _particleDetectors)
                    {
                        detector.OnMassVariation -= SendMassVariation;
                    }
                }
            }
            else if (_simulatorMode == SimulatorModes.Mode.Instructor)
            {
                netMessageService.UnRegisterClientMessageHandler(initialStatusMessageId);
                netMessageService.UnRegisterClientMessageHandler(tileModifiedMessageId);
                netMessageService.UnRegisterClientMessageHandler(terrainResetMessageId);
            }
        }


        /// <summary>
        /// Drops the bucket-percent relay that was set up when the instructor vehicle was wired and
        /// stops terrain streaming. Clearing the connection makes mass variations stop and status
        /// sends log a warning.
        /// </summary>
        private void OnClientDisconnected(NetworkConnection conn)
        {
            netMessageService.UnRegisterServerMessageHandler(NetMessageType.FILL_BUCKET_PERCENT);
            netMessageService.UnRegisterClientMessageHandler(_fillBucketPercentMessageId);

            StopCoroutine(SendTerrainUpdatesCoroutine(_terrainID));
            TerrainManager.UnsubscribeFromTerrainUpdates(HandleOnTerrainModified, HandleOnTerrainReset, HandleOnTerrainModificationsStopped);
            clientConnection = null;
            sceneryCargoManager.CleanNullUnloadZones();
        }

        /// <summary>
        /// Server side: resolves the instance id sent by SendNetIdVehicle to the local object
        /// through UNet's ClientScene.
        /// </summary>
        private void ReceiveNetIdVehicle(NetworkMessage netmsg)
        {
            var msg = netmsg.ReadMessage<TellaDor.Services.Network.Messages.NetIdentityNetMessage>();
            var remoteGO = ClientScene.FindLocalObject(msg.instanceId);

            InitializeInstructorVehicle(remoteGO);
        }

        /// <summary>
        /// Binds the instructor's vehicle copy on the simulator: sand pile bones, emptying
        /// particles, managers on the first terrain, unload zones, a forced load sync, collision
        /// registration and the bucket-percent relay.
        /// </summary>
        private void InitializeInstructorVehicle(GameObject remoteGo)
        {
            if (_deformableTerrains == null || _deformableTerrains.Count <= 0)
                return;

            _piBucketManager = remoteGo.GetComponentInChildren<BucketManager>();
            ShovelManager remoteShovelManager = remoteGo.GetComponentInChildren<ShovelManager>();
            AGXParticlesDetector remoteParticleDetector = remoteGo.GetComponentInChildren<AGXParticlesDetector>();

            var bonesDescriptor = _vehicleService.RemoteMotorVehicle.GraphicVehicle.GetComponentInChildren<BonesSandPlaneDescriptor>();
            // Sand pile bones are linked only when both the descriptor and the bucket manager
            // exist.
            if (bonesDescriptor != null && _piBucketManager != null)
            {
                _piBucketManager.DynamicSandPilesBonesRoot = bonesDescriptor.SandPlanesRootBone;
            }

            var bucketAreasManager = remoteGo.GetComponentInChildren<BucketAreasManager>();
            var emptyingParticleGenerator = _vehicleService.RemoteMotorVehicle.GraphicVehicle.GetComponentInChildren<EmptyingParticleGenerator>();
            // The emptying generator is linked in both directions only when all three components
            // exist.
            if (bucketAreasManager != null && emptyingParticleGenerator != null && _piBucketManager != null)
            {
                emptyingParticleGenerator.bucketManager = _piBucketManager;
                bucketAreasManager.emptyingParticlesGenerator = emptyingParticleGenerator;
            }

            float loadPercentage = _vehicleConfigurationService.MotorVehicleParsedSettings.loadPercentage;

            _piBucketManager?.InitializedByService(_deformableTerrains[0], _simulatorMode, _configuration, loadPercentage, false, false);
            remoteShovelManager?.InitializedByService(_shovelDescriptor.shovels[0], _deformableTerrains, true, _simulatorMode);
            remoteParticleDetector?.SetDeformableTerrain(_deformableTerrains[0]);

            var remoteUnloadZoneContainer = remoteGo.GetComponentInChildren<UnloadZoneContainer>();
            if (remoteUnloadZoneContainer != null)
            {
                sceneryCargoManager.AddedInstructorUnloadZoneContainerToSIM(remoteUnloadZoneContainer);
            }

            var loadManagerSync = _vehicleService.MainVehicle.GetComponentInVehicle<LoadManagerSync>();
            if (loadManagerSync != null)
            {
                loadManagerSync.ForceSendLoadSync();
            }

            // The rigid body is looked up on the root object itself, not on its children.
            _instructorRb = remoteGo.GetComponent<RigidBody>();

            _collisionsService.RegisterDynamicRigidBody(_instructorRb, _instructorRb.GetComponent<MultiTag>());

            // Percent messages are relayed by the server to other clients and also handled here,
            // where ReceiveNetPercent passes them to _piBucketManager.
            netMessageService.RegisterServerBroadcastOthers<FloatNetMessage>(NetMessageType.FILL_BUCKET_PERCENT);
            _fillBucketPercentMessageId = netMessageService.RegisterClientMessageHandler<FloatNetMessage>(NetMessageType.FILL_BUCKET_PERCENT, ReceiveNetPercent);
        }

        /// <summary>
        /// Unity runs the coroutine up to its first yield at once, so the whole snapshot is sent
        /// before the connection is stored and before updates are subscribed. A later request
        /// replaces the stored connection.
        /// </summary>
        private void InitialStatusRequested(NetworkMessage netmsg)
        {
            StartCoroutine(SendTerrainInitialStatus(netmsg));
            this.clientConnection = netmsg.conn;
            TerrainManager.SubscribeToTerrainUpdates(HandleOnTerrainModified, HandleOnTerrainReset, HandleOnTerrainModificationsStopped);
        }

        /// <summary>
        /// Sends one message per terrain, holding its id and the compressed vertices that
        /// TerrainManager.ModifiedVerticesSinceConnection returns for it; the final wait only
        /// delays the coroutine's end.
        /// </summary>
        private IEnumerator SendTerrainInitialStatus(NetworkMessage netmsg)
        {
            foreach (var terrainPair in TerrainManager.DeformableTerrains)
            {
                int terrainId = terrainPair.Key;
                AGXUnity.Model.DeformableTerrain terrain = terrainPair.Value;
                AGXTerrainStatusNetMessage terrainInitStatusMessage = new();
                terrainInitStatusMessage.Data = new AGXTerrainStatusData()
                {
                    terrainId = terrainId,
                    modifiedVertices = DeformableTerrainManager.CompressModifiedVertices(TerrainManager.ModifiedVerticesSinceConnection(terrainId))
                };

                netMessageService.ServerSendMessageToClient(netmsg.conn, NetMessageType.DEFORMABLEMESH_INITIALSTATUS, terrainInitStatusMessage);
            }
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Batches vertex changes for sending. Pending vertices from a different terrain are
        /// flushed first, and that coroutine runs at once up to its wait, draining the map before
        /// the new vertices are merged.
        /// </summary>
        private void HandleOnTerrainModified(int terrainId, List<TerrainVertex> modifiedVertices)
        {
            if (pendingVerticesLastTerrainID != -1 && pendingVerticesLastTerrainID != terrainId)
            {
                StartCoroutine(SendTerrainUpdatesCoroutine(pendingVerticesLastTerrainID));
            }
            pendingVerticesLastTerrainID = terrainId;

            foreach (var vertex in modifiedVertices)
            {
                pendingVertices[(vertex.x, vertex.y)] = vertex.height;
            }

            // While a batch is in its send interval, new changes only accumulate. With an interval
            // of 0.1 s, a change at 0 s is sent at once; changes at 0.03 s and 0.07 s wait for the
            // next change after the interval ends or for the stop event.
            if (!isSending)
            {
                StartCoroutine(SendTerrainUpdatesCoroutine(terrainId));
            }
        }

        bool isSending = false;
        /// <summary>
        /// Empties the pending map into one batch, compresses it and sends it if it fits, then
        /// keeps isSending set for sendInterval. An oversized batch is logged and lost, because the
        /// map is already cleared, and only a single frame is waited.
        /// </summary>
        private IEnumerator SendTerrainUpdatesCoroutine(int terrainId)
        {
            isSending = true;
            var verticesToSend = pendingVertices.Select(kv => new TerrainVertex(kv.Key.x, kv.Key.y, kv.Value)).ToList();
            pendingVertices.Clear();
            pendingVerticesLastTerrainID = -1;

            var compressed = DeformableTerrainManager.CompressModifiedVertices(verticesToSend);
            if (compressed.Length <= verticesMaxByteSize)
            {
                SendAGXTerrainStatusMessage(terrainId, compressed);
                _terrainID = terrainId;

                yield return new WaitForSeconds(sendInterval);
            }
            else
            {
                Debug.LogError($"Compressed vertices length over {verticesMaxByteSize} bytes. Not sending to avoid net error.");

                yield return null;
            }
            isSending = false;
        }

        /// <summary>
        /// Flushes whatever is still pending under the terrain id it was collected for, even when a
        /// send interval is still running.
        /// </summary>
        private void HandleOnTerrainModificationsStopped(int terrainId)
        {
            if (pendingVertices.Count > 0)
            {
                StartCoroutine(SendTerrainUpdatesCoroutine(pendingVerticesLastTerrainID));
            }
        }

        /// <summary>
        /// The message is dropped with a warning when no connection is stored or it is no longer
        /// connected.
        /// </summary>
        private void SendAGXTerrainStatusMessage(int terrainId, byte[] data)
        {
            if (clientConnection == null || !clientConnection.isConnected)
            {
                Debug.LogWarning("Cliente no conectado. No se enviará el mensaje.");
                return;
            }

            AGXTerrainStatusNetMessage terrainStatusMessage = new();
            terrainStatusMessage.Data = new AGXTerrainStatusData
            {
                terrainId = terrainId,
                modifiedVertices = data
            };

            netMessageService.ServerSendMessageToClient(clientConnection, NetMessageType.DEFORMABLEMESH_TILEMODIFIED, terrainStatusMessage);
        }

        /// <summary>
        /// The receiving side resets one terrain for an id of zero or more and all terrains for a
        /// negative value.
        /// </summary>
        private void HandleOnTerrainReset(int terrainId)
        {
            IntNetMessage terrainResetMessage = new(terrainId);
            netMessageService.ServerSendMessageToClient(clientConnection, NetMessageType.DEFORMABLEMESH_TERRAINRESET, terrainResetMessage);
        }

        /// <summary>
        /// Forwards each main-vehicle particle detector's mass variation to the client; NetDispose
        /// removes these subscriptions.
        /// </summary>
        private void SetUpSendMassVariation()
        {
            _particleDetectors = _vehicleService.MainVehicle.GetComponentsInVehicle<AGXParticlesDetector>();
            if (_particleDetectors != null)
            {
                foreach (var detector in _particleDetectors)
                {
                    detector.OnMassVariation += SendMassVariation;
                }
            }
        }

        /// <summary>
        /// Without a stored client connection the variation is dropped.
        /// </summary>
        private void SendMassVariation(float mass)
        {
            if (this.clientConnection != null)
            {
                FloatNetMessage massMessage = new FloatNetMessage(mass);
                netMessageService.ServerSendMessageToClient(this.clientConnection, NetMessageType.MASS_VARIATION, massMessage);
            }
        }

        /// <summary>
        /// Sends the main vehicle's NetworkIdentity netId, which the server resolves in
        /// ReceiveNetIdVehicle.
        /// </summary>
        private void SendNetIdVehicle()
        {
            if (!_initialrequest)
            {
                NetworkInstanceId instanceId = _vehicleService.MainVehicle.GetComponentInVehicle<NetworkIdentity>().netId;
                netMessageService.ClientSendMessageToServer(NetMessageType.INSTRUCTOR_VEHICLE_NETID, new NetIdentityNetMessage(instanceId));

                _initialrequest = true;
            }
        }

        /// <summary>
        /// Snapshot data is decompressed here and applied as direct heights, while updates pass
        /// compressed bytes to SetModifiedVertices.
        /// </summary>
        private void InitialStatusReceived(BaseNetMessage message)
        {
            var agxTerrainStatusMessage = message as AGXTerrainStatusNetMessage;
            List<TerrainVertex> modifiedVertices = DeformableTerrainManager.DecompressModifiedVertices(agxTerrainStatusMessage.Data.modifiedVertices);
            TerrainManager.SetTerrainHeights(agxTerrainStatusMessage.Data.terrainId, modifiedVertices);
        }

        private void UpdatedStatusReceived(BaseNetMessage message)
        {
            // The last update received is kept in a field before being applied.
            deformableTerrainStatus = message as AGXTerrainStatusNetMessage;
            SetDeformableTerrainStatus(deformableTerrainStatus);
        }

        /// <summary>
        /// An id of 0 or more resets that terrain; -1 or any other negative value resets every
        /// terrain.
        /// </summary>
        private void TerrainResetReceived(BaseNetMessage message)
        {
            var terrainResetMessage = message as IntNetMessage;
            if (terrainResetMessage.value >= 0)
                TerrainManager.ResetTerrainHeights(terrainResetMessage.value);
            else
                TerrainManager.ResetAllTerrainHeights();
        }

        private void SetDeformableTerrainStatus(AGXTerrainStatusNetMessage deformableTerrainStatus)
        {
            TerrainManager.SetModifiedVertices(deformableTerrainStatus.Data.terrainId, deformableTerrainStatus.Data.modifiedVertices);
        }

        /// <summary>
        /// Applies the relayed bucket fill percentage to the bucket manager of the instructor
        /// vehicle set in InitializeInstructorVehicle.
        /// </summary>
        private void ReceiveNetPercent(BaseNetMessage message)
        {
            var bucketPercetMessage = message as FloatNetMessage;
            _piBucketManager.SetPercentBucket(bucketPercetMessage.value);
        }

        public void SetNetBucketPercent(float percent)
        {
        }
        #endregion
    }
}
