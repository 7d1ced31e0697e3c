/*
 * Tests for cargo containers, unload zones, cargo managers, and the crane and relay components.
 * Dumper builds a vehicle object whose LoadManager sets a 20000 kg maximum, and Start runs the
 * scene context with a configuration that names the seat and enables Algorix. Zone makes an
 * UnloadZoneContainer of one kind with a maximum cargo. Host.Clear between two setups also clears
 * SceneContext's static set of scene roots, so the next Start injects the newly built objects.
 */
using System.Collections.Generic;
using Rewired;
using TellaDor.Vehicles;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.ComponentBasedModel;
using VehiclePhysics;
using Xunit;

public class CargoTests : TestScene
{
    /// <summary>
    /// Fixes the maximum load at 20000, so 5000 of cargo is a ratio of 0.25.
    /// </summary>
    internal class LoadManager : MonoBehaviour, ILoadManager
    {
        public float GetMaxLoad() { return 20000; }
    }

    /// <summary>A dumper that carries 20 t, started in a seat with the AGX vehicle factory.</summary>
    private static GameObject Dumper(string seat = "Simulator")
    {
        var vehicle = new GameObject("UserVehicle");
        vehicle.AddComponent<UserVehicle>();
        vehicle.AddComponent<ConfigurableVehicle>();
        vehicle.AddComponent<LoadManager>();
        return vehicle;
    }

    /// <summary>
    /// Builds the configuration text passed to StartContext, where SimMode takes the seat name.
    /// </summary>
    private static void Start(string seat = "Simulator") { StartContext("SimMode=" + seat + "\nAlgorix_Enabled=true\n"); }

    private static UnloadZoneContainer Zone(UnloadZone kind, float max = 100000)
    {
        var zone = new GameObject("Zone").AddComponent<UnloadZoneContainer>();
        zone._unloadZone = kind;
        zone.zoneMaxCargo = max;
        return zone;
    }

    /// <summary>
    /// In the Simulator seat the container is enabled and reports before and after values for ratio
    /// and cargo. The same setup started in the Instructor seat leaves it disabled.
    /// </summary>
    [Fact]
    public void VehicleCargoContainerFollowsTheLoadManagerOnceTheVehicleIsReady()
    {
        var container = Dumper().AddComponent<VehicleCargoContainer>();
        var events = new List<string>();
        container.OnRatioVariation += (before, after) => events.Add("ratio " + before + ">" + after);
        container.OnCargoVariation += (before, after, max) => events.Add("cargo " + before + ">" + after + "/" + max);
        Start();
        Assert.True(container.enabled);
        container.SetCargoRatioFromOthers(0.25f);
        container.SetCargo(5000);
        Assert.Equal(new[] { "ratio 0>0.25", "cargo 0>5000/20000" }, events);

        Host.Clear();
        var instructors = Dumper().AddComponent<VehicleCargoContainer>();
        Start("Instructor");
        Assert.False(instructors.enabled);
    }

    [Fact]
    public void UnloadZonesTrackTheVehicleAndTakeTheirKindOfCargo()
    {
        // Maps the layer name to index 9, the layer the trigger is placed on.
        LayerMask.Layers["P_UserVehicle"] = 9;
        var sand = Zone(UnloadZone.Sand);
        var trigger = new GameObject("ZoneTrigger").AddComponent<BoxCollider>();
        trigger.transform.SetParent(sand.transform);
        trigger.tag = "Player";
        trigger.gameObject.layer = 9;
        var checkerObject = new GameObject("Bed");
        var bed = checkerObject.AddComponent<BoxCollider>();
        bed.size = new Vector3(10, 10, 10);
        var checker = checkerObject.AddComponent<UnloadZoneChecker>();
        int entered = 0;
        checker.OnUnloadZoneEnter += c => entered++;
        Host.Step();
        // Entering adds the zone that owns the trigger, its parent, and raises OnUnloadZoneEnter
        // once; exiting removes the zone again.
        Host.Trigger("OnTriggerEnter", bed, trigger);
        Assert.Equal(new[] { sand }, checker._unloadZoneContainers);
        Assert.Equal(1, entered);
        // The 10 wide bed box, centred at the origin, spans -5 to 5. A 2 wide rock at x 2 spans 1
        // to 3 and is inside; at x 4.5 it spans 3.5 to 5.5 and sticks out.
        var inside = new GameObject("Rock").AddComponent<BoxCollider>();
        inside.transform.position = new Vector3(2, 0, 0);
        inside.size = new Vector3(2, 2, 2);
        Assert.True(checker.IsColliderCompletelyInsideTrigger(inside));
        inside.transform.position = new Vector3(4.5f, 0, 0);
        Assert.False(checker.IsColliderCompletelyInsideTrigger(inside));
        Host.Trigger("OnTriggerExit", bed, trigger);
        Assert.Empty(checker._unloadZoneContainers);

        var unloaded = new List<float>();
        sand.OnCargoVariationInZone += (added, zone) => unloaded.Add(added);
        // The sand zone takes only sand: the rock is refused, so only one 5000 event follows.
        sand.AddCargo(5000, CargoType.SAND);
        sand.AddCargo(5000, CargoType.ROCK);
        var crusher = Zone(UnloadZone.Crusher, 100);
        Host.Step();
        crusher.AddCargo(500, CargoType.ROCK);
        Assert.Equal(new[] { 5000f }, unloaded);
        Assert.Equal(0f, crusher.GetCargoRatio); // a crusher is never full
        // Disabling the zone raises an event that takes its 5000 back out.
        sand.enabled = false;
        Assert.Equal(-5000f, unloaded[1]);
    }

    /// <summary>
    /// The bed is a child of the vehicle, and its local tilt decides whether the manager unloads.
    /// </summary>
    [Fact]
    public void TiltingTheBedUnloadsIntoTheZoneAndPresetKeysSetTheLoad()
    {
        var vehicle = Dumper();
        var container = vehicle.AddComponent<VehicleCargoContainer>();
        var bed = new GameObject("Bed");
        bed.transform.SetParent(vehicle.transform);
        var checker = bed.AddComponent<UnloadZoneChecker>();
        var zone = Zone(UnloadZone.Sand);
        checker._unloadZoneContainers.Add(zone);
        var manager = bed.AddComponent<UserVirtualCargoManager>();
        manager.container = container;
        Set(manager, "_checker", checker);
        Start();
        container.SetCargo(20000);
        // At 62.5° the full 20000 kg container drops to 0.75 in one step, moving 5000 kg into the
        // zone, and 5000 / 100000 = 0.05 of the zone's capacity.
        bed.transform.localRotation = Quaternion.Euler(62.5f, 0, 0);
        Host.Step();
        Assert.Equal(0.75f, container.GetCargoRatio, 4);
        Assert.True(manager.IsUnloading);
        Assert.Equal(0.05f, zone.GetCargoRatio, 4);
        bed.transform.localRotation = Quaternion.identity;
        Host.Step();
        Assert.False(manager.IsUnloading);

        // The SetCargo25 action sets the container to 0.25 of its maximum.
        ReInput.players.GetPlayer(0).Press(RewiredActions.SetCargo25);
        Host.Step();
        Assert.Equal(0.25f, container.GetCargoRatio);
    }

    /// <summary>
    /// While the 500 kg rock enters and stays in the trigger, the manager is not unloading; once it
    /// leaves and the mass falls, it is.
    /// </summary>
    [Fact]
    public void PhysicalCargoIsUnloadingWhileItsMassFalls()
    {
        var manager = new GameObject("Bed").AddComponent<UserPhysicCargoManager>();
        var trigger = manager.gameObject.AddComponent<BoxCollider>();
        var rock = new GameObject("Rock").AddComponent<Rigidbody>();
        rock.mass = 500;
        var rockCollider = rock.gameObject.AddComponent<BoxCollider>();
        Host.Step();
        Assert.False(manager.IsUnloading);
        Host.Trigger("OnTriggerEnter", trigger, rockCollider);
        Host.Step();
        Assert.False(manager.IsUnloading); // loading
        Host.Step();
        Assert.False(manager.IsUnloading);
        Host.Trigger("OnTriggerExit", trigger, rockCollider);
        Host.Step();
        Assert.True(manager.IsUnloading);
    }

    /// <summary>
    /// Retarder torque and tyre friction follow the fill level. Empty gives 0.8 × 1000 = 800 and
    /// friction 1. Half full (10000 of 20000) gives 0.9 × 1000 = 900, 0.9 × 1500 = 1350 and
    /// friction 0.825.
    /// </summary>
    [Fact]
    public void RetarderAndTyreFrictionFollowTheCargoFillLevel()
    {
        var vehicle = Dumper();
        var retarder = vehicle.AddComponent<Retarder>();
        retarder.MaxTorque = 1000;
        retarder.PeakTorque = 1500;
        var cargo = vehicle.AddComponent<CargoManager>();
        Set(cargo, "payload", 20000f);
        var container = vehicle.AddComponent<VehicleCargoContainer>();
        var body = vehicle.AddComponent<VehicleBase>();
        vehicle.AddComponent<CargoAndRetarder>();
        Start();
        Assert.Equal(800f, retarder.MaxTorque, 3);
        Assert.Equal(1f, VPTireFrictionMultiplier.GetFrictionMultiplier(body));
        Host.Step();
        container.SetCargo(10000); // half full
        Assert.Equal(900f, retarder.MaxTorque, 3);
        Assert.Equal(1350f, retarder.PeakTorque, 3);
        Assert.Equal(0.825f, VPTireFrictionMultiplier.GetFrictionMultiplier(body), 4);

        // Second setup: a CargoManager on its own object, with no VehicleCargoContainer, must
        // still bring the retarder to 800 when empty.
        Host.Clear();
        vehicle = Dumper();
        retarder = vehicle.AddComponent<Retarder>();
        retarder.MaxTorque = 1000;
        vehicle.AddComponent<VehicleBase>();
        cargo = new GameObject("SceneCargo").AddComponent<CargoManager>(); // no vehicle carries the cargo: the scene's manager does
        Set(cargo, "payload", 20000f);
        cargo.gameObject.AddComponent<CargoAndRetarder>();
        Start();
        Assert.Equal(800f, retarder.MaxTorque, 3);
    }

    /// <summary>
    /// Collecting hooks the cargo to the hook's Rigidbody with a CharacterJoint. Inside the
    /// download zone, the descriptor's Height tracks the base over the ground plane, and releasing
    /// removes the joint and zeroes the height.
    /// </summary>
    [Fact]
    public void CraneHooksTheCargoAndReleasesItInTheZone()
    {
        var cargo = new GameObject("Cargo");
        // The cargo stays inactive while the descriptor's fields are set, so the crane sees them
        // all when it is activated.
        cargo.SetActive(false);
        var body = cargo.AddComponent<Rigidbody>();
        var descriptor = cargo.AddComponent<CraneCargoDescriptor>();
        descriptor.CargoRigidbody = body;
        descriptor.RopesGO = new GameObject("Ropes");
        descriptor.RopesGO.transform.SetParent(cargo.transform);
        descriptor.RopesGO.transform.localPosition = new Vector3(0, 2, 0);
        descriptor.RopesGO.SetActive(false);
        var cargoTrigger = new GameObject("CargoTrigger").AddComponent<BoxCollider>();
        cargoTrigger.transform.SetParent(cargo.transform, false);
        cargoTrigger.size = new Vector3(2, 2, 2);
        descriptor.CargoTrigger = cargoTrigger.gameObject;
        descriptor.HookTriggerMesh = new GameObject("Hook").AddComponent<Renderer>();
        descriptor.HookTriggerMesh.transform.SetParent(cargo.transform, false);
        descriptor.Base = new GameObject("Base").transform;
        descriptor.Base.SetParent(cargo.transform, false);
        descriptor.Base.localPosition = new Vector3(0, 1, 0);
        var crane = cargo.AddComponent<CargoCraneController>();
        // Bit 8 of the mask matches the ground plane added on layer 8.
        Set(crane, "_whatIsGround", (LayerMask)(1 << 8));
        cargo.SetActive(true);
        Physics.AddGroundPlane(0, 8);
        var hook = new GameObject("Hook");
        hook.transform.position = new Vector3(0, 10, 0);
        hook.AddComponent<ConfigurableJoint>().anchor = new Vector3(0, -1, 0);
        var zone = new GameObject("Zone").AddComponent<DownloadCargoZoneDescriptor>();
        zone.transform.position = new Vector3(0, 5, 0);
        var zoneCollider = zone.gameObject.AddComponent<BoxCollider>();
        zoneCollider.size = new Vector3(10, 10, 10);
        zone.DownloadZoneCollider = zoneCollider;

        crane.CollectCargo(hook.transform);
        // CollectCargo moves the cargo to y 7.3 at once, without a step.
        AssertNear(new Vector3(0, 7.3f, 0), cargo.transform.position);
        Assert.True(descriptor.IsHooked);
        Assert.Same(hook.GetComponent<Rigidbody>(), cargo.GetComponent<CharacterJoint>().connectedBody);
        Host.Trigger("OnTriggerEnter", cargoTrigger, zoneCollider);
        Host.Step(6);
        // The cargo's 7.3 plus the base's local 1 gives 8.3 over the plane at 0.
        Assert.Equal(8.3f, descriptor.Height, 4); // the base's height above the ground
        Assert.True(zone.IsHighlighted);
        Assert.False(body.isKinematic);

        crane.ReleaseCargo();
        Host.Step();
        Assert.False(descriptor.IsHooked);
        Assert.Null(cargo.GetComponent<CharacterJoint>());
        Assert.Equal(0f, descriptor.Height);
        // SetTriggerContactMat makes the hook trigger mesh glow green through its emission colour.
        crane.SetTriggerContactMat();
        Assert.Equal(Color.green, descriptor.HookTriggerMesh.material.GetColor("_EmissionColor"));
    }

    /// <summary>
    /// The relay forwards its collider's collision enter and exit as events that carry the other
    /// object, so the list gains the ground and then loses it.
    /// </summary>
    [Fact]
    public void CargoCollisionsAreRelayed()
    {
        var relay = new GameObject("Cargo").AddComponent<CargoColliderRelay>();
        var cargo = relay.gameObject.AddComponent<BoxCollider>();
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        var touched = new List<GameObject>();
        relay.OnCargoCollisionEnter += collision => touched.Add(collision.gameObject);
        relay.OnCargoCollisionExit += collision => touched.Remove(collision.gameObject);
        Host.Collide("OnCollisionEnter", cargo, ground);
        Assert.Equal(new[] { ground.gameObject }, touched);
        Host.Collide("OnCollisionExit", cargo, ground);
        Assert.Empty(touched);
    }
}
