using System;
using System.Collections.Generic;
using TellaDor;
using TellaDor.Vehicles;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.ComponentBasedModel;
using Xunit;
using Zenject;

public class StartTests : TestScene
{
    private class RecordingComponent : BaseVehicleComponent
    {
        public readonly List<string> Calls = new List<string>();
        public IContainer Container;

        [Inject]
        private void Subscribe(IVehicleService vehicles)
        {
            vehicles.SubscribeVehicleReady(() => Calls.Add("ready " + vehicles.MainVehicle));
        }

        public override void InjectDependencies(IContainer container) { Container = container; Calls.Add("inject"); }
        public override void Init() { Calls.Add("init"); }
        public override void OnUpdate() { Calls.Add("update"); }
    }

    private static (UserVehicle, RecordingComponent) BuildVehicle()
    {
        var vehicle = new GameObject("UserVehicle").AddComponent<UserVehicle>();
        vehicle.gameObject.AddComponent<ConfigurableVehicle>();
        var part = new GameObject("Part").AddComponent<RecordingComponent>();
        part.transform.SetParent(vehicle.transform);
        return (vehicle, part);
    }

    [Fact]
    public void WithAgxTheMainVehicleIsCreatedByTheBoundFactoryAndItsPartsRun()
    {
        var (vehicle, part) = BuildVehicle();
        var context = StartContext("SimMode=Instructor\nAlgorix_Enabled=true\n");
        Host.Step(2);

        Assert.True(JALTALORMonoInstaller.SimMode.IsInstructorMode());
        Assert.False(JALTALORMonoInstaller.SimMode.IsSimulationMode());
        Assert.True(context.Container.HasBinding<IFactory<int, Action<IUserVehicle>, IUserVehicle>>());
        Assert.False(context.Container.HasBinding<NetworkPhysicsManager>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<AlgoryxNetworkPhysicsManager>());
        Assert.Same(vehicle, context.Container.Resolve<IVehicleService>().MainVehicle);
        Assert.Equal(new[] { "ready UserVehicle (UserVehicle)", "inject", "init", "update", "update" }, part.Calls);
        Assert.Same(vehicle.GetComponent<ConfigurableVehicle>(), part.Container);
        Assert.Same(part, part.Container.GetVehicleComponent<RecordingComponent>());
    }

    [Fact]
    public void WithoutAgxTheNetworkPhysicsManagerIsBoundAndNoVehicleIsCreated()
    {
        var (_, part) = BuildVehicle();
        var context = StartContext("SimMode=Replay\nAlgorix_Enabled=false\n");

        Assert.True(JALTALORMonoInstaller.SimMode.IsReplayMode());
        var manager = context.Container.Resolve<NetworkPhysicsManager>();
        Assert.Equal(typeof(NetworkPhysicsManager), manager.GetType());
        Assert.Contains(manager, context.Container.ResolveAll<IInitializable>());
        Assert.False(context.Container.HasBinding<IFactory<int, Action<IUserVehicle>, IUserVehicle>>());
        Assert.Null(context.Container.Resolve<IVehicleService>().MainVehicle);
        Assert.Empty(part.Calls);
    }
}
