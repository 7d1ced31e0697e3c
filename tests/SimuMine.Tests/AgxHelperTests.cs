/*
 * Tests for the AGX helper components. Each test builds bare GameObjects with Part, wires fields
 * directly, through Set, or through a one-off DiContainer, steps the host, and then checks the
 * native AGX state, the contact callbacks or the log. Contacts reads the ContactEventHandler of
 * Simulation.Instance, so listener counts and added contacts are shared by every component
 * registered there. Many expected values have X with its sign changed and Y and Z kept, because
 * the components write Unity positions into AGX's frame.
 */
using System.Collections.Generic;
using System.IO;
using agxCollide;
using AGXUnity;
using AGXUnity.Collide;
using AGXUnity.Model;
using TellaDor.Services;
using TellaDor.Services.Contracts;
using UnityEngine;
using Xunit;
using Zenject;
using static agxSDK.ContactEventListener;

public class AgxHelperTests : TestScene
{
    private static T Part<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

    /// <summary>
    /// Read through Simulation.Instance on every access, so it follows whatever simulation instance
    /// is current.
    /// </summary>
    private static ContactEventHandler Contacts { get { return Simulation.Instance.ContactCallbacks; } }

    /// <summary>
    /// A fresh container per component binds the given FakeTerrainService as
    /// IDeformableTerrainsOperationsService and injects it, without a SceneContext or installers;
    /// the container is not kept.
    /// </summary>
    private static void Inject(Component component, FakeTerrainService service)
    {
        var container = new DiContainer();
        container.Bind<IDeformableTerrainsOperationsService>().FromInstance(service);
        container.Inject(component);
    }

    /// <summary>
    /// The two contact components must not register listeners before the service reports it is
    /// ready: the count is 0 before service.Ready() and 4 after. The shovel contact then reacts
    /// only to contacts with a height field, and the terrain kind follows the collider the detector
    /// touches.
    /// </summary>
    [Fact]
    public void ShovelAndDetectorContactsAreRegisteredOnceTheTerrainServiceIsReady()
    {
        var service = new FakeTerrainService();
        var heightField = Part<HeightField>("HF_1");
        var terrain = Part<DeformableTerrain>("DT_1");
        service.HeightFields.Add(heightField);
        service.Terrains.Add(terrain);
        var shovel = Part<Box>("Shovel");
        var other = Part<Box>("Other");
        var shovelContact = Part<AGXCollisionWithHeightField>("ShovelContact");
        shovelContact.shovel = shovel;
        var detector = Part<Box>("Detector");
        var terrainKind = Part<AGXCollisionWithTerrainColliders>("TerrainKind");
        terrainKind.detector = detector;
        Inject(shovelContact, service);
        Inject(terrainKind, service);
        // One step while the service is not ready must leave no listener registered.
        Host.Step();
        Assert.Equal(0, Contacts.ListenerCount);

        service.Ready();
        Assert.Equal(4, Contacts.ListenerCount);
        Contacts.AddContact(shovel, other);
        Host.Step();
        Assert.False(shovelContact.inContact); // not a height field
        Contacts.AddContact(heightField, shovel);
        Host.Step();
        Assert.True(shovelContact.inContact);
        // Removing the contact clears inContact at once, without another step.
        Contacts.RemoveContact(heightField, shovel);
        Assert.False(shovelContact.inContact);

        Assert.Equal(TerrainType.NONE, terrainKind.CurrentTerrainType);
        Contacts.AddContact(detector, heightField);
        Host.Step();
        Assert.Equal(TerrainType.REGULAR_TERRAIN, terrainKind.CurrentTerrainType);
        // The height-field contact is removed before the deformable terrain contact is added, so
        // DEFORMABLE_TERRAIN comes from the terrain contact alone.
        Contacts.RemoveContact(detector, heightField);
        Contacts.AddContact(terrain, detector);
        Host.Step();
        Assert.Equal(TerrainType.DEFORMABLE_TERRAIN, terrainKind.CurrentTerrainType);
    }

    /// <summary>
    /// Counts every contact and separation callback it receives; OnContact always returns false,
    /// and the test checks only the counts.
    /// </summary>
    private class ContactCounter : AGXCollisionBetweenRigidBodies
    {
        public int Contacts, Separations;
        public override bool OnContact(ref ContactData contactData) { Contacts++; return false; }
        public override void OnSeparation(SeparationData separationData) { Separations++; }
    }

    /// <summary>
    /// The hook registers for its two bodies on the first step. The contact is then counted on each
    /// of the two following steps, giving 2, and removing it gives one separation.
    /// </summary>
    [Fact]
    public void RigidBodyContactHookAndTheContactListenerForwardTheirEvents()
    {
        var bucket = Part<RigidBody>("Bucket");
        var chassis = Part<RigidBody>("Chassis");
        var hook = Part<ContactCounter>("Hook");
        hook.rigidBodiesToRegisterCollisionBetween = new[] { bucket, chassis };
        Host.Step();
        Contacts.AddContact(bucket, chassis);
        Host.Step(2);
        Contacts.RemoveContact(bucket, chassis);
        Assert.Equal(2, hook.Contacts);
        Assert.Equal(1, hook.Separations);

        var calls = new List<string>();
        // The three delegates only record their name, so calls shows which callbacks actually ran
        // and in what order.
        var listener = new CollisionListener(
            (t, c) => { calls.Add("impact"); return KeepContactPolicy.KEEP_CONTACT; },
            (t, p) => { calls.Add("separation"); return true; },
            (t, c) => { calls.Add("contact"); return KeepContactPolicy.KEEP_CONTACT; });
        var bodies = new GeometryContact(bucket.Native, chassis.Native);
        // The impact delegate is not called here either, which is why calls holds a single
        // "impact" at the end.
        Assert.Equal(KeepContactPolicy.REMOVE_CONTACT, listener.impact(0.02, bodies)); // not yet listening
        listener.CanInvokeCallback = true;
        Assert.Equal(KeepContactPolicy.KEEP_CONTACT, listener.impact(0.02, bodies));
        Assert.Equal(KeepContactPolicy.KEEP_CONTACT, listener.contact(0.04, bodies));
        listener.separation(0.06, new GeometryPair());
        // A contact whose second geometry is null returns REMOVE_CONTACT without reaching the
        // contact delegate, so calls ends at "separation".
        Assert.Equal(KeepContactPolicy.REMOVE_CONTACT, listener.contact(0.08, new GeometryContact(bucket.Native, null))); // a static side
        Assert.Equal(new[] { "impact", "contact", "separation" }, calls);
    }

    [Fact]
    public void BodyHelpersMoveSyncAndRemoveTheirNativeBodies()
    {
        // AGXBodyMover moves the big collider's body to the vehicle at (4, 0, -2), so AGX is
        // expected to show X -4 and Z -2.
        var vehicle = new GameObject("Vehicle").transform;
        vehicle.position = new Vector3(4, 0, -2);
        var big = Part<RigidBody>("Big");
        var box = big.gameObject.AddComponent<Box>();
        var mover = Part<AGXBodyMover>("Mover");
        Set(mover, "_rigidbody", big);
        Set(mover, "_bucketBigCollider", box);
        Set(mover, "_vehicle", vehicle);

        // A target at (1, 2, 3) turned 90° about Y. The follower must switch to kinematic control
        // with a move target at X -1, timed one fixed step ahead. 0.70711 is cos 45°, half of the
        // 90° turn, and the expected W has the opposite sign.
        var target = new GameObject("Target").transform;
        target.position = new Vector3(1, 2, 3);
        target.rotation = Quaternion.Euler(0, 90, 0);
        var follower = Part<RigidBody>("Follower");
        follower.gameObject.AddComponent<KinematicRBFollowAGX>().Target = target;

        // The blade child sits at local (1, 2, 3) under a 250 kg body. CollideTransformSyncAGX
        // must copy that offset into the Box's native local transform as X -1 and clear the
        // blade's hasChanged flag.
        var body = Part<RigidBody>("Body");
        body.Native.Mass = 250;
        var blade = new GameObject("Blade");
        blade.transform.SetParent(body.transform);
        blade.transform.localPosition = new Vector3(1, 2, 3);
        var bladeBox = blade.AddComponent<Box>();
        blade.AddComponent<CollideTransformSyncAGX>();

        // CenterOfMassAGX places the center of mass at the marker's (1, 0.5, 2). The frame object
        // must gain a RigidBody whose native CmPosition has X -1.
        var marker = new GameObject("CoM");
        marker.transform.position = new Vector3(1, 0.5f, 2);
        var center = new GameObject("Frame").AddComponent<CenterOfMassAGX>();
        center.comPosition = marker;

        Host.Step();
        Assert.Equal(-4, box.RigidBody.Native.Position.X, 5);
        Assert.Equal(-2, box.RigidBody.Native.Position.Z, 5);
        Assert.Equal(agx.RigidBody.MotionControl.KINEMATICS, follower.MotionControl);
        Assert.Equal(-1, follower.Native.MoveTarget.position.X, 5);
        Assert.Equal(-0.70711, follower.Native.MoveTarget.rotation.W, 4);
        Assert.Equal(Time.fixedDeltaTime, follower.Native.MoveTarget.time, 6);
        Assert.Equal(-1, bladeBox.NativeGeometry.LocalTransform.Translate.X, 5);
        // Seven mass-property updates are expected on the native body, while the component's mass
        // still reads the 250 kg set on the native side.
        Assert.Equal(7u, body.Native.MassPropertiesUpdates);
        Assert.Equal(250f, body.MassProperties.Mass.Value);
        Assert.False(blade.transform.hasChanged);
        Assert.Equal(-1, center.GetComponent<RigidBody>().Native.CmPosition.X, 5); // mirrored into AGX's frame

        // Both geometries are added to the native simulation by hand, so the reset has one
        // geometry to remove and one to leave.
        var sim = Simulation.Instance.Native;
        var kept = Part<Box>("Kept");
        sim.add(bladeBox.NativeGeometry);
        sim.add(kept.NativeGeometry);
        var reset = Part<ResetSimulationColliders>("Reset");
        // The reset lists the blade, which has a Box, and an object without one. Destroying the
        // reset object must remove only the blade's geometry, and the entry without a Box must not
        // stop it.
        Set(reset, "_colliders", new[] { blade, new GameObject("NoBox") });
        Object.Destroy(reset.gameObject);
        Host.Step();
        Assert.DoesNotContain(bladeBox.NativeGeometry, sim.Contents);
        Assert.Contains(kept.NativeGeometry, sim.Contents);
    }

    /// <summary>
    /// SoilContactGroup must add one collision group, taken from its tag, to the terrain's soil
    /// interface. ContactMaterialManagerInitializer must point oriented entries at the chassis
    /// found through ChasisDescriptor and print each material's name, friction and viscosity.
    /// </summary>
    [Fact]
    public void SoilGroupIsAddedAndContactMaterialsAreOrientedAndPrinted()
    {
        var terrain = Part<DeformableTerrain>("Terrain");
        terrain.gameObject.AddComponent<SoilContactGroup>().CollisionGroupTag = "Soil";

        Host.ActiveSceneName = "grader_test_scene";
        var chassis = new GameObject("Chassis");
        Part<ChasisDescriptor>("Vehicle").chasis = chassis.transform;
        var manager = Part<ContactMaterialManager>("Materials");
        var tire = ScriptableObject.CreateInstance<ContactMaterial>();
        tire.name = "TireGround";
        // Only the first component of each Vector2 appears in the printed lines: friction 0.5 and
        // viscosity 0.25.
        tire.FrictionCoefficients = new Vector2(0.5f, 0.3f);
        tire.SurfaceViscosity = new Vector2(0.25f, 0.1f);
        var oriented = new ContactMaterialEntry { ContactMaterial = tire, IsOriented = true };
        var plain = new ContactMaterialEntry { ContactMaterial = tire };
        manager.Add(oriented);
        manager.Add(plain);
        manager.gameObject.AddComponent<ContactMaterialManagerInitializer>();
        var printed = new List<string>();
        // The log callback is attached only around the 25 steps, so only messages raised during
        // them are collected.
        Application.LogCallback print = (text, stack, type) => printed.Add(text);
        Application.logMessageReceived += print;
        Host.Step(25);
        Application.logMessageReceived -= print;
        // Exactly one group id is expected on the soil interface, for the tag "Soil".
        Assert.Equal(new uint[] { 2325120802 }, terrain.GetSoilSimulationInterface().CollisionGroups);
        Assert.Same(chassis, oriented.ReferenceObject);
        Assert.Null(plain.ReferenceObject);
        Assert.Contains("CheckContactMaterialManager contactmaterialname: TireGround", printed);
        Assert.Contains("CheckContactMaterialManager friction: 0.5", printed);
        Assert.Contains("CheckContactMaterialManager visco: 0.25", printed);
    }

    /// <summary>
    /// Pressing M must write the native simulation's contents to a fixed absolute path, one type
    /// name per line. A step without the key must write nothing.
    /// </summary>
    [Fact]
    public void KeyMDumpsTheSimulationToItsPath()
    {
        const string path = @"C:\Simulators\scene.agx";
        // The file is deleted first so that one left by an earlier run cannot pass the assertions,
        // and it is deleted again at the end.
        File.Delete(path);
        Part<SceneAGX>("Scene");
        Simulation.Instance.Native.add(new agx.Hinge());
        Host.Step();
        Assert.False(File.Exists(path));
        Input.Press(KeyCode.M);
        Host.Step();
        Assert.Equal(new[] { "agx.Hinge" }, File.ReadAllLines(path));
        File.Delete(path);
    }
}
