/*
 * Checks the particle effects of loaders, dozers, graders and excavators on both seats. On the
 * simulator seat an effect manager reads its vehicle's parts (InitializeByServiceSIM); on the
 * instructor seat it reads values from a telemetry service (InitializeByServicePI). Helpers build
 * bare particle systems, telemetry services preloaded with values, effect descriptors at a given
 * height, and a dozer whose tool collides with a fake terrain once the test calls Touch. Each test
 * wires an effect, steps the host and asserts on isEmitting, isPlaying or the emitter shape's
 * position.
 */
using AGXUnity;
using AGXUnity.Model;
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.Sensor;
using Xunit;
using Zenject;

public class FxTests : VehicleRigScene
{
    private static ParticleSystem Effect(string name) { return new GameObject(name).AddComponent<ParticleSystem>(); }

    /// <summary>
    /// Builds an instructor-side telemetry source holding the given id and value pairs; with no
    /// pairs it is empty, as before any telemetry arrives.
    /// </summary>
    private static TelemetryService Telemetry(params (TelemetryId, float)[] values)
    {
        var telemetry = new TelemetryService();
        foreach (var (id, value) in values) telemetry.SetValue(id, value);
        return telemetry;
    }

    /// <summary>
    /// Creates a descriptor of type T at height y and fills its stones, stonesSmoke and ambiental
    /// fields, by name, with fresh particle systems named after them.
    /// </summary>
    private static T Descriptor<T>(float y) where T : Component
    {
        var descriptor = new GameObject("Descriptor").AddComponent<T>();
        descriptor.transform.position = new Vector3(0, y, 0);
        foreach (var effect in new[] { "stones", "stonesSmoke", "ambiental" }) Set(descriptor, effect, Effect(effect));
        return descriptor;
    }

    /// <summary>A dozer whose tool touches the terrain under the given tag once the terrain service is ready.</summary>
    private (FakeTerrainService, CollisionGroups, DozerDriveTrain) Dozer(GameObject go, string tag)
    {
        go.AddComponent<ConfigurableVehicle>();
        // The rig scene's one-argument overload builds the dozer's drive train, which the returned
        // tuple carries.
        var driveTrain = Dozer(go);
        var contact = go.AddComponent<AGXCollisionWithTerrain>();
        var groups = go.AddComponent<CollisionGroups>();
        groups.Groups.Add(new CollisionGroupEntry { Tag = tag });
        // Points the contact part at the tool's collision groups, the same object Touch later puts
        // in contact with the terrain.
        Set(contact, "objectToCheckCollision", new ScriptComponent[] { groups });
        var terrains = new FakeTerrainService();
        terrains.Terrains.Add(new GameObject("Terrain").AddComponent<DeformableTerrain>());
        // A separate Zenject container binds the fake service and injects it into the contact part
        // only, so the test keeps the service it will make ready later.
        var container = new DiContainer();
        container.Bind<IDeformableTerrainsOperationsService>().FromInstance(terrains);
        container.Inject(contact);
        return (terrains, groups, driveTrain);
    }

    private static void Touch(FakeTerrainService terrains, CollisionGroups tool)
    {
        // The service is made ready before the contact is added between the tool's collision
        // groups and the first terrain in its list, so Terrains must hold at least one.
        terrains.Ready();
        Simulation.Instance.ContactCallbacks.AddContact(tool, terrains.Terrains[0]);
    }

    [Fact]
    public void SimulationPartsReachTheInstructorsEffectsThroughTelemetry()
    {
        var vehicle = new GameObject("Loader");
        vehicle.AddComponent<ConfigurableVehicle>();
        var driveTrain = vehicle.AddComponent<DumperDrivetrain>(); // the smallest of the program's drive trains
        // The drive train takes its chassis body through a private field, set before the first
        // frame.
        Set(driveTrain, "chassis", vehicle.AddComponent<AGXUnity.RigidBody>());
        // Gives the drive train the speed 12 that the telemetry check below expects.
        Drive(driveTrain, 12);
        var shovel = vehicle.AddComponent<ShovelManager>();
        Soil(shovel, true);
        vehicle.AddComponent<TelemetryProducer>();
        // The context starts in simulator mode once the vehicle's parts exist. The telemetry
        // service resolved from its container is the one the effects read below.
        var telemetry = StartContext("SimMode=Simulator\nAlgorix_Enabled=false\n").Container.Resolve<ITelemetryService>();
        Host.Step();
        Assert.True(telemetry.TryGetValue(TelemetryId.Velocity, out float speed) && speed == 12);

        var effects = new GameObject("Effects").AddComponent<ShovelFXParticlesManager>();
        var loading = Effect("Loading");
        Set(effects, "fxPaticlesShovelStonesLoading", loading);
        // InitializeByServicePI ties the effects to the telemetry service rather than to the
        // vehicle's parts, so the effect follows the shovel only through published values.
        effects.InitializeByServicePI(telemetry);
        Host.Step();
        Assert.True(loading.isEmitting);
        Soil(shovel, false);
        // Two frames, not one, pass before the loading effect is expected to stop.
        Host.Step(2);
        Assert.False(loading.isEmitting);

        // An effect manager given empty telemetry must survive a frame. In Unity a destroyed
        // component compares equal to null, so the check below fails if the manager removed
        // itself.
        var orphan = new GameObject("Orphan").AddComponent<ShovelFXParticlesManager>();
        orphan.InitializeByServicePI(Telemetry()); // no telemetry has arrived: the effects wait for it
        Host.Step();
        Assert.True(orphan != null);
    }

    [Fact]
    public void DozerBladeAndRipperEffectsFollowDiggingTheLoadAndTheRipperHeight()
    {
        var go = new GameObject("Dozer");
        // The object stays inactive until all parts and fields are set, so no component runs Awake
        // or OnEnable with its references still empty.
        go.SetActive(false);
        var (terrains, blade, driveTrain) = Dozer(go, "Bucket");
        go.AddComponent<DozerBladeController>();
        var descriptor = Descriptor<BladeParticlesFXDescriptor>(0);
        descriptor.maxPositionY = 1;
        descriptor.stonesZOffset = 0.4f;
        var shape = descriptor.stones.shape;
        shape.position = new Vector3(0.1f, 0, 0.3f);
        var effects = go.AddComponent<DozerBladeParticlesFXManager>();
        Set(effects, "descriptor", descriptor);
        Set(effects, "dozerBladeController", go.GetComponent<DozerBladeController>());
        go.SetActive(true);
        // One frame lets the vehicle's parts start; only then are the effects bound to those local
        // parts.
        Host.Step();
        effects.InitializeByServiceSIM();
        Touch(terrains, blade);
        // Forward mode alone; the smoke is expected to start only once the dozer also moves.
        go.GetComponent<DozerGearBox>().SetFMode();
        Host.Step();
        Assert.False(descriptor.stonesSmoke.isEmitting); // standing still
        Drive(driveTrain, 5);
        Host.Step();
        Assert.True(descriptor.stonesSmoke.isEmitting);
        Assert.True(descriptor.ambiental.isEmitting);

        var remote = new GameObject("Remote").AddComponent<DozerBladeParticlesFXManager>();
        var remoteDescriptor = Descriptor<BladeParticlesFXDescriptor>(0);
        // The remote descriptor uses its own transform for both blade corners and the ground
        // reference.
        remoteDescriptor.leftCornerTransform = remoteDescriptor.rightCornerTransform = remoteDescriptor.groundLevelReference = remoteDescriptor.transform;
        remoteDescriptor.maxPositionY = 1;
        remoteDescriptor.stonesZOffset = 0.4f;
        shape = remoteDescriptor.stones.shape;
        shape.position = new Vector3(0.1f, 0, 0.3f);
        Set(remote, "descriptor", remoteDescriptor);
        // The instructor seat sees only telemetry: the blade is digging with 500 of load. This is
        // expected to move the stones emitter from its set (0.1, 0, 0.3) to (0.1, 0.37, 0.148).
        var telemetry = Telemetry((TelemetryId.IsBladeDigging, 1), (TelemetryId.MassLoaded, 500));
        remote.InitializeByServicePI(telemetry);
        Host.Step();
        AssertNear(new Vector3(0.1f, 0.37f, 0.148f), remoteDescriptor.stones.shape.position);
        Assert.True(remoteDescriptor.stones.isPlaying);
        // One particle of size 0.5 is planted so the next frame's shrink can be measured after the
        // load drops to 5.
        remoteDescriptor.stones.SetParticles(new[] { new ParticleSystem.Particle { startSize = 0.5f } }, 1);
        telemetry.SetValue(TelemetryId.MassLoaded, 5);
        Host.Step();
        var particles = new ParticleSystem.Particle[1];
        remoteDescriptor.stones.GetParticles(particles);
        Assert.False(remoteDescriptor.stones.isEmitting);
        Assert.Equal(0.498f, particles[0].startSize, 4); // shrinking away

        var ripper = new GameObject("Ripper").AddComponent<DozerRipperParticlesFXManager>();
        // The ripper descriptor sits 0.85 below a ground object at the origin. With ripper digging
        // reported, the emitter's height is expected to become 0.12, under the 0.5 limit.
        var ripperDescriptor = Descriptor<RipperParticlesFXDescriptor>(-0.85f);
        ripperDescriptor.referenceObject = new GameObject("Ground").transform;
        ripperDescriptor.maxShapePositionY = 0.5f;
        shape = ripperDescriptor.stones.shape;
        shape.position = new Vector3(0.2f, 0, 0.3f);
        Set(ripper, "descriptor", ripperDescriptor);
        ripper.InitializeByServicePI(Telemetry((TelemetryId.IsRipperDigging, 1)));
        Host.Step();
        AssertNear(new Vector3(0.2f, 0.12f, 0.3f), ripperDescriptor.stones.shape.position);
    }

    [Fact]
    public void GraderBladeEffectsPlayWhileTheBladeDigs()
    {
        var terrains = new FakeTerrainService();
        terrains.Terrains.Add(new GameObject("Terrain").AddComponent<DeformableTerrain>());
        // The grader is built around the fake service, which the test makes ready later through
        // Touch.
        var grader = Grader(out var driveTrain, out _, terrains);
        var effects = new GameObject("Effects").AddComponent<BladeParticlesFXManager>();
        var descriptor = Descriptor<BladeParticlesFXDescriptor>(0);
        Set(effects, "descriptor", descriptor);
        Set(effects, "graderController", grader);
        Host.Step();
        effects.InitializeByServiceSIM();
        Touch(terrains, grader.GetComponent<CollisionGroups>());
        Drive(driveTrain, 5);
        Host.Step();
        Assert.True(descriptor.stonesSmoke.isEmitting);
        // Driving backwards at 2 is expected to stop the smoke even though the blade still touches
        // the terrain.
        Drive(driveTrain, -2);
        Host.Step();
        Assert.False(descriptor.stonesSmoke.isEmitting);
    }

    [Fact]
    public void ShovelEffectsFollowTheLoadAndDigging()
    {
        var excavator = Excavator(out _, out var shovel);
        Set(excavator, "shouldCheckAboveThreshold", true);
        var detector = excavator.gameObject.AddComponent<AGXParticlesDetector>();
        var effects = excavator.gameObject.AddComponent<ExcavatorShovelFXParticlesManager>();
        var (front, smoke, ambient) = (Effect("Front"), Effect("Smoke"), Effect("Ambient"));
        Set(effects, "fxPaticlesShovelFront", front);
        Set(effects, "fxPaticlesShovelStonesSmoke", smoke);
        Set(effects, "fxPaticlesShovelAmbiental", ambient);
        Set(effects, "particlesDetector", detector);
        Set(effects, "excavatorController", excavator);
        effects.InitializeByServiceSIM();
        Soil(shovel, true);
        // The bucket's private body is given an angular velocity, the motion under which the
        // digging effects are checked.
        Get<AGXUnity.RigidBody>(excavator, "bucketRB").AngularVelocity = new Vector3(0.5f, 0, 0);
        // CallOnMassVariation reports a mass to the detector directly: 5 and then 3 read as
        // loading followed by losing load.
        detector.CallOnMassVariation(5);
        Host.Step();
        Assert.True(smoke.isEmitting);
        Assert.True(ambient.isEmitting);
        detector.CallOnMassVariation(3); // losing load
        // No frame is stepped after the drop to 3, so the front effect must react within the
        // detector call itself.
        Assert.True(front.isEmitting);

        var loader = new GameObject("Loader");
        // The loader gives its effects a wheel-loader controller as their dynamics controller, in
        // place of an excavator controller.
        loader.AddComponent<WheelLoaderController>();
        var loaderDetector = loader.AddComponent<AGXParticlesDetector>();
        var loaderEffects = loader.AddComponent<ShovelFXParticlesManager>();
        var (loaderFront, loaderSmoke) = (Effect("Front"), Effect("Smoke"));
        Set(loaderEffects, "dynamicsController", loader);
        Set(loaderEffects, "fxPaticlesShovelFront", loaderFront);
        Set(loaderEffects, "fxPaticlesShovelStonesSmoke", loaderSmoke);
        Set(loaderEffects, "fxPaticlesShovelAmbiental", Effect("Ambient"));
        Set(loaderEffects, "particlesDetector", loaderDetector);
        loaderEffects.InitializeByServiceSIM();
        // A rise to 4 is expected to start only the smoke; the drop to 2 then starts the front
        // effect.
        loaderDetector.CallOnMassVariation(4);
        Assert.True(loaderSmoke.isEmitting);
        Assert.False(loaderFront.isEmitting);
        loaderDetector.CallOnMassVariation(2);
        Assert.True(loaderFront.isEmitting);
    }

    [Fact]
    public void RipperComponentPlaysInContactInDriveAboveWalkingSpeed()
    {
        var go = new GameObject("Dozer");
        go.SetActive(false);
        // The same dozer as above, but its tool is tagged for the ripper instead of the bucket.
        var (terrains, ripperTool, driveTrain) = Dozer(go, "Ripper");
        go.AddComponent<SensorControllerComponent>();
        var descriptor = Descriptor<RipperParticlesFXDescriptor>(-0.85f);
        descriptor.referenceObject = new GameObject("Ground").transform;
        descriptor.maxShapePositionY = 0.5f;
        var shape = descriptor.stones.shape;
        shape.position = new Vector3(0.2f, 0, 0.3f);
        var effect = go.AddComponent<RipperParticlesFXComponent>();
        Set(effect, "descriptor", descriptor);
        Set(effect, "collisionWithTerrain", go.GetComponent<AGXCollisionWithTerrain>());
        Set(effect, "sensorControllerComponent", go.GetComponent<SensorControllerComponent>());
        go.SetActive(true);
        Host.Step(); // the vehicle starts: its drive train starts the gearbox, in N
        var gearBox = go.GetComponent<DozerGearBox>();
        gearBox.SetFMode();
        Touch(terrains, ripperTool);
        // A speed of 2 in forward mode while the ripper touches the terrain is expected to start
        // both stones and smoke.
        Drive(driveTrain, 2);
        Host.Step();
        Assert.True(descriptor.stones.isEmitting);
        Assert.True(descriptor.stonesSmoke.isEmitting);
        AssertNear(new Vector3(0.2f, 0.12f, 0.3f), descriptor.stones.shape.position);
        // Reverse stops the stones even though contact and speed remain.
        gearBox.SetRMode();
        Host.Step();
        Assert.False(descriptor.stones.isEmitting);
    }
}
