/*
 * Zenject installer that loads the settings file from the application's data folder and builds the
 * configuration and simulator-mode services. It publishes both through static properties and the
 * container, then binds the shared services as singletons. Replay playback or recording services
 * are added according to the mode. A ProductInstaller on the same object, if present, is injected
 * and installs its bindings last, so it can build on everything bound here.
 */
using System.IO;
using TellaDor.Configuration;
using TellaDor.Exceptions;
using TellaDor.LevelManager;
using TellaDor.PlayMaker;
using TellaDor.Services;
using TellaDor.Services.EnvironmentService;
using TellaDor.Services.Infraction;
using TellaDor.Services.Network;
using TellaDor.Services.Replay;
using TellaDor.Services.Telemetry;
using TellaDor.Services.TrainingManager;
using TellaDor.SimulatorModes;
using UnityEngine;
using VehicleDynamics;
using TrainingSystem.MonoBehaviours;
using Zenject;

namespace TellaDor
{
    public class JALTALORMonoInstaller : MonoInstaller
    {
        /// <summary>
        /// Set only when InstallBindings runs and null before it, so static readers must run after
        /// installation.
        /// </summary>
        public static IConfiguration Configuration { get; private set; }
        public static ISimulatorModes SimMode { get; private set; }

        [Tooltip("Settings file, relative to the application's data folder")]
        public string settingsFile = "SimuMine.cfg";

        public override void InstallBindings()
        {
            // With the default name this is <dataPath>/SimuMine.cfg; a rooted settingsFile
            // replaces the data path, as Path.Combine returns the second path when it is rooted.
            Configuration = new FileConfiguration(Path.Combine(Application.dataPath, settingsFile));
            SimMode = new SimulatorModeService(Configuration);

            Container.Bind<IConfiguration>().FromInstance(Configuration);
            Container.Bind<ISimulatorModes>().FromInstance(SimMode);
            // Whether the simulator runs AGX, which the instructor's terrain service reads in the context: the seat's setting
            ContextService context = new ContextService();
            bool algorixEnabled;
            Configuration.TryGetValue("Algorix_Enabled", out algorixEnabled);
            context.SetVariable("Simulator_Algorix_Enabled", algorixEnabled);
            // This context instance is bound as the only IContextService, so the flag set above is
            // visible to every consumer of the context.
            Container.Bind<IContextService>().FromInstance(context);
            // One TrainingManagerGlobalService instance answers both interfaces, so global and
            // scene callers share its state.
            Container.Bind(typeof(ITrainingManagerGlobalService), typeof(ITrainingManagerSceneService)).To<TrainingManagerGlobalService>().AsSingle();
            // The main vehicle is there before the orchestrator starts the scene's services
            Container.BindInterfacesTo<VehicleService>().AsSingle();
            Container.BindInterfacesTo<OrchestratorService>().AsSingle();
            // Zenject creates a new GameObject carrying a CoroutineService, which gives plain
            // classes such as AppQuit a MonoBehaviour to run coroutines on.
            Container.Bind<ICoroutineService>().To<CoroutineService>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<ErrorResolver>().AsSingle();
            Container.Bind<IInputService>().To<InputService>().AsSingle();
            Container.Bind<INetworkService>().To<NetworkService>().AsSingle();
            Container.Bind<INetworkMessageService>().To<NetworkMessageService>().AsSingle();
            Container.Bind<IGUIService>().To<GUIService>().AsSingle();
            Container.Bind<ILocalizationService>().To<LocalizationService>().AsSingle();
            Container.Bind<IVehicleConfigurationParserService>().To<VehicleConfigurationParserService>().AsSingle();
            // BindInterfacesTo also binds IInitializable, which is how Zenject reaches
            // DummyInfractionService.Initialize.
            Container.BindInterfacesTo<DummyInfractionService>().AsSingle();
            Container.BindInterfacesTo<SceneEnvironmentService>().AsSingle();
            // Listing the concrete type, IInitializable and ITickable on one single instance lets
            // callers resolve TelemetryService directly while Zenject drives its Initialize and
            // Tick.
            Container.Bind(typeof(ITelemetryService), typeof(TelemetryService), typeof(IInitializable), typeof(ITickable)).To<TelemetryService>().AsSingle();
            // Bound through IInitializable, so its scan of PlayMaker actions runs at Zenject
            // initialization, after every binding here exists.
            Container.BindInterfacesTo<PlayMakerActionsInjector>().AsSingle();
            // Installs the SignalBus so the two replay signals declared next can be fired and
            // subscribed through it.
            SignalBusInstaller.Install(Container);
            Container.DeclareSignal<PlayReplaySignal>();
            Container.DeclareSignal<PauseReplaySignal>();
            Container.Bind<ReplayFileManager>().AsSingle();
            Container.Bind<IRegistryService>().To<RegistryService>().AsSingle();
            Container.Bind<IGameObjectCreationService>().To<GameObjectCreationService>().AsSingle();
            // The two mode checks are independent: a mode reporting both gets both services, and
            // one reporting neither gets neither. Each service gets its own named GameObject.
            if (SimMode.IsReplayMode())
            {
                Container.BindInterfacesTo<ReplaySceneService>().FromNewComponentOnNewGameObject().WithGameObjectName("ReplaySceneService").AsSingle();
            }
            if (SimMode.IsSimulationMode())
            {
                Container.BindInterfacesTo<ReplayRecordingService>().FromNewComponentOnNewGameObject().WithGameObjectName("ReplayRecordingService").AsSingle();
            }

            // GetComponent returns null when this object has no ProductInstaller, and then nothing
            // more is bound.
            ProductInstaller productInstaller = GetComponent<ProductInstaller>();
            if (productInstaller != null)
            {
                // Fills the product installer's [Inject] members from this container before its
                // own bindings are added to the same container.
                Container.Inject(productInstaller);
                productInstaller.InstallBindings();
            }
        }
    }
}
