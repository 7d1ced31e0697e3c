// The example does Unity's part: it builds the scene that a Unity scene would hold, starts it, steps frames and
// prints what the program computed.
using System;
using System.Collections.Generic;
using TellaDor;
using TellaDor.Vehicles;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.ComponentBasedModel;
using Zenject;

public static class Program
{
    /// <summary>A vehicle part of the example's own, counting what its container runs.</summary>
    private class FrameCounter : BaseVehicleComponent
    {
        public IContainer Container;
        public int Updates;

        public override void InjectDependencies(IContainer container) { Container = container; }
        public override void Init() { Debug.Log("FrameCounter: Init after InjectDependencies(" + Container + ")"); }
        public override void OnUpdate() { Updates++; }
    }

    public static void Main()
    {
        // The scene: the context with both installers, and the user vehicle's layout.
        var contextObject = new GameObject("SceneContext");
        var framework = contextObject.AddComponent<JALTALORMonoInstaller>();
        contextObject.AddComponent<SimuMineProductInstaller>();
        var context = contextObject.AddComponent<SceneContext>();
        context.Installers = new List<MonoInstaller> { framework };

        var vehicleObject = new GameObject("UserVehicle");
        vehicleObject.AddComponent<UserVehicle>();
        vehicleObject.AddComponent<ConfigurableVehicle>();
        var counter = new GameObject("Chassis").AddComponent<FrameCounter>();
        counter.transform.SetParent(vehicleObject.transform);

        context.Run();
        var vehicles = context.Container.Resolve<IVehicleService>();
        vehicles.SubscribeVehicleReady(() => Debug.Log("Vehicle ready: " + vehicles.MainVehicle));

        Host.Step(150);

        bool agx;
        JALTALORMonoInstaller.Configuration.TryGetValue("Algorix_Enabled", out agx);
        Console.WriteLine("Seat: simulation " + JALTALORMonoInstaller.SimMode.IsSimulationMode() + ", instructor "
            + JALTALORMonoInstaller.SimMode.IsInstructorMode() + ", replay " + JALTALORMonoInstaller.SimMode.IsReplayMode());
        Console.WriteLine("Algorix_Enabled " + agx + ": vehicle factory bound "
            + context.Container.HasBinding<IFactory<int, Action<IUserVehicle>, IUserVehicle>>()
            + ", network physics manager " + UnityEngine.Object.FindObjectOfType<NetworkPhysicsManager>());
        Console.WriteLine("Main vehicle " + vehicles.MainVehicle + "; its parts updated " + counter.Updates + " times in "
            + Time.time.ToString("F1") + " s");
    }
}
