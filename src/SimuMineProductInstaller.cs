/*
 * Registers dependency-injection bindings for the simulation and chooses between two physics
 * setups from a configuration flag. When Algorix_Enabled is present and true, it binds the
 * mode-dependent simulation plugin, collision services, dynamic and static object managers, an AGX
 * network physics manager and an AGX vehicle factory. Otherwise it binds only the plain network
 * physics manager.
 */
using System;
using Zenject;
using TellaDor;
using TellaDor.LevelManager;
using TellaDor.Services.Algoryx;
using TellaDor.Services.Algoryx.Plugins;
using TellaDor.Services.Orchestrator.Plugins.AlgorixPlugin;
using TellaDor.Vehicles;
using TellaDor.Services;
using TellaDor.Services.Orchestrator.Plugins.ObjectsCreationPlugin;
using TellaDor.Services.Deformation.Operations;
using TellaDor.Analysis;
using TellaDor.Penalties;
using TellaDor.Tasks.CustomEvents;
using TellaDor.Tasks.Scoring;
using AGXUnity;
using TellaDor.DynamicObjects;
using AGXUnity.Model;
using Tellador.DynamicObject.Services;

public class SimuMineProductInstaller : ProductInstaller
{
    [Inject]
    private IContextService context;

    public override void InstallBindings()
    {
        bool algoryx_Enabled;
        // A missing key and a false value both lead to the else branch.
        if (JALTALORMonoInstaller.Configuration.TryGetValue("Algorix_Enabled", out algoryx_Enabled) && algoryx_Enabled)
        {
            InstallPlugins();
            InstallAlgoryxService();
            InstallDymanicObjectsService();
            InstallNetworkAGXPhysicsManager();
            // Vehicles are built from an int and a callback that receives the created vehicle,
            // through the AGX-specific factory.
            Container.BindIFactory<int, Action<IUserVehicle>, IUserVehicle>().FromFactory<VehicleFactory.AlgoryxUserVehicleFactory>();
        }
        else
        {
            InstallNetworkPhysicsManager();
        }

    }
    void InstallNetworkAGXPhysicsManager()
    {
        // Creates the manager on its own new GameObject and binds it under all its interfaces as
        // one shared instance.
        Container.BindInterfacesTo<AlgoryxNetworkPhysicsManager>().FromNewComponentOnNewGameObject().AsSingle();
    }
    void InstallNetworkPhysicsManager()
    {
        Container.Bind<NetworkPhysicsManager>().FromNewComponentOnNewGameObject().AsSingle();
        // Resolving from the existing binding reuses the same singleton, so Zenject's
        // initializable handling runs on that instance and no second one is created.
        Container.Bind<IInitializable>().To<NetworkPhysicsManager>().FromResolve();
    }
    void InstallAlgoryxService()
    {
        Container.BindInterfacesTo<AlgoryxCollisionsService>().AsSingle();
        Container.BindInterfacesTo<CargoCollisionPlugin>().AsSingle();
    }

    void InstallDymanicObjectsService()
    {
        Container.BindInterfacesTo<Tellador.DynamicObject.Services.SceneObjectsService>().AsSingle();

        // Component-based services each get a new named GameObject, and the two cargo modules are
        // placed under a CargoModules group.
        Container.BindInterfacesTo<Tellador.DynamicObject.Services.AGXDynamicObjectsManager>().FromNewComponentOnNewGameObject()
                 .WithGameObjectName("AGXDynamicObjectsManager").AsSingle();

        Container.BindInterfacesTo<Tellador.DynamicObject.Services.AGXStaticObjectsManager>().AsSingle();

        Container.BindInterfacesTo<Tellador.DynamicObject.Services.CargoIsTranslatedBetweenZonesModule>().FromNewComponentOnNewGameObject()
                 .WithGameObjectName("CargoIsTranslatedModule").UnderTransformGroup("CargoModules").AsSingle();

        Container.BindInterfacesTo<Tellador.DynamicObject.Services.CargoIsTranslatedCheckingDistance>().FromNewComponentOnNewGameObject()
                 .WithGameObjectName("CargoIsTranslatedCheckingDistance").UnderTransformGroup("CargoModules").AsSingle();
    }

    void InstallPlugins()
    {
        // The same plugin is bound for instructor, replay and simulation modes. If no mode check
        // passes, no plugin is bound.
        if (JALTALORMonoInstaller.SimMode.IsInstructorMode())
        {
            Container.BindInterfacesTo<AlgoryxSimulationPlugin>().AsSingle();
        }
        if (JALTALORMonoInstaller.SimMode.IsReplayMode())
        {
            Container.BindInterfacesTo<AlgoryxSimulationPlugin>().AsSingle();
        }
        if (JALTALORMonoInstaller.SimMode.IsSimulationMode())
        {
            Container.BindInterfacesTo<AlgoryxSimulationPlugin>().AsSingle();
        }
    }

    private void InstallTMUtils()
    {
        var exerciseType = context.GetVariableValue<bool>("ExerciseType");
    }
}
