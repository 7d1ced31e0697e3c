/*
 * Checks that the state of a networked object crosses between its copies. A is the trainee's copy,
 * a client with authority, and B is the host's copy, server and client; both are spawned as net
 * object 7. Most tests build both copies with one build action through Copies and change a part on
 * one side. They then run host frames of one send period each through Send and read the other
 * side. Wheels, load percent, lights, tracks and block colour go from the trainee's copy; bucket
 * cells and particle states come from the host's. The host's copy also hands physics to the
 * trainee's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AGXUnity;
using AGXUnity.Model;
using TellaDor.Configuration;
using TellaDor.Graphics;
using TellaDor.SimulatorModes;
using TellaDor.Vehicles;
using UnityEngine;
using UnityEngine.Networking;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.Descriptors.Algoryx;
using Xunit;

public class NetSyncTests : TestScene
{
    /// <summary>
    /// A loadable part that records every load percentage it receives with its shovel ID; its
    /// parameter ID of 2 comes back as the second item of each pair.
    /// </summary>
    private class FakeLoad : MonoBehaviour, ILoad
    {
        public readonly List<(float, int)> Received = new List<(float, int)>();
        /// <summary>
        /// The value a test sets on the sending copy to change the load.
        /// </summary>
        public float LoadValueNormalized { get; set; }
        public void SetLoadPercentage(float percentage, int currShovelID) { Received.Add((percentage, currShovelID)); }
        public int GetParamID() { return 2; }
    }

    /// <summary>One copy of a networked object, built by build, as a spawned prefab: the program gives it its net parts.</summary>
    private static GameObject Copy(string name, Action<GameObject> build)
    {
        // The net identity is in place before build runs, so the parts build adds sit on a
        // networked object.
        var copy = new GameObject(name);
        copy.AddComponent<NetworkIdentity>();
        build(copy);
        return copy;
    }

    /// <summary>Copies A, the trainee's (a client with authority), and B, the host's (server and client), of object 7.</summary>
    private static (GameObject, GameObject) Copies(Action<GameObject> build)
    {
        // The context starts in instructor mode before either copy exists.
        StartContext("SimMode=Instructor\nAlgorix_Enabled=true\n");
        var a = Copy("A", build);
        var b = Copy("B", build);
        // Both spawn as ID 7, which makes them copies of one object; only the flags, and so the
        // roles, differ.
        a.GetComponent<NetworkIdentity>().Spawn(7, false, true, true);
        b.GetComponent<NetworkIdentity>().Spawn(7, true, true, false);
        return (a, b);
    }

    /// <summary>Frames that each last one send period of a part that sends rate times a second.</summary>
    private static void Send(int rate, int times = 1)
    {
        // For example, Send(6, 6) runs six frames of 1/6 s, one second in all, and Send(1) runs
        // one frame of a full second.
        for (int i = 0; i < times; i++) Host.Frame(1f / rate);
    }

    [Fact]
    public void WheelTurnAndSteeringOfTheTraineesVehicleReachItsRemoteCopyInterpolated()
    {
        var vehicle = new GameObject("Vehicle");
        vehicle.AddComponent<NetworkIdentity>();
        vehicle.AddComponent<UserVehicle>();
        vehicle.AddComponent<ConfigurableVehicle>();
        // Unlike the remote copy, which has only a wheel transform, the trainee's vehicle carries
        // the steering and axle hinges whose angles are sent.
        vehicle.AddComponent<AGXFrontForkPartsDescriptor>().Wheels.Add(Child(vehicle, "Wheel").transform);
        var joints = new WheelsAGX.WheelAGXComponents { SteerConstraint = Constraint.Create(Child(vehicle, "Steer"), ConstraintType.Hinge), AngularConstraint = Constraint.Create(Child(vehicle, "Axle"), ConstraintType.Hinge) };
        Child(vehicle, "Wheels").AddComponent<BasicWheelsAGX>().WheelsAgx.Axles.Add(new WheelsAGX.Axle { Wheels = { joints } });
        StartContext("SimMode=Simulator\nAlgorix_Enabled=true\n");
        vehicle.GetComponent<NetworkIdentity>().Spawn(7, false, true, true);
        var remote = Copy("Remote", go => go.AddComponent<AGXFrontForkPartsDescriptor>().Wheels.Add(Child(go, "Wheel").transform));
        remote.GetComponent<NetworkIdentity>().Spawn(7, true, true, false);

        // 1 rad of spin and 0.2 rad of steer should show on the remote wheel as 57.29578° about X
        // and 11.45916° about Y after one second of sends.
        joints.AngularConstraint.Native.Angle = 1.0;
        joints.SteerConstraint.Native.Angle = 0.2;
        Send(6, 6);

        Assert.True(Quaternion.Euler(57.29578f, 11.45916f, 0) == remote.transform.Find("Wheel").localRotation);
        // The trainee's own wheel transform keeps its identity rotation; only the copy is turned.
        Assert.True(Quaternion.identity == vehicle.transform.Find("Wheel").localRotation);

        // 0.75 s pass with the angles unchanged before the long frame.
        for (int i = 0; i < 5; i++) Host.Frame(0.15f);
        Host.Frame(0.5f); // a long frame: the next package comes more than half a second after the last
        // A new spin of 2 rad, 114.5916° about X, must still reach the copy within two seconds of
        // sends after the gap.
        joints.AngularConstraint.Native.Angle = 2.0;
        Send(6, 12);
        Assert.True(Quaternion.Euler(114.5916f, 11.45916f, 0) == remote.transform.Find("Wheel").localRotation);
    }

    [Fact]
    public void LoadPercentReachesTheRemoteCopyOnceItMovesPastTheThreshold()
    {
        var (a, b) = Copies(go => Child(go, "Load").AddComponent<FakeLoad>());
        var load = a.GetComponentInChildren<FakeLoad>();
        // 0.5 goes out in the first period. Moving to 0.55, a change of 0.05, does not send again,
        // so the host copy's last received value stays 0.5.
        load.LoadValueNormalized = 0.5f;
        Send(6, 2);
        load.LoadValueNormalized = 0.55f;
        Send(6, 2);
        Assert.Equal((0.5f, 2), b.GetComponentInChildren<FakeLoad>().Received.Last());

        // A change of 0.2 from the last sent value goes out in a single period.
        load.LoadValueNormalized = 0.7f;
        Send(6);
        Assert.Equal((0.7f, 2), b.GetComponentInChildren<FakeLoad>().Received.Last());
        // The trainee's copy only sends and never receives a value itself.
        Assert.Empty(load.Received);
    }

    [Fact]
    public void BucketCellsOfTheHostReachTheTraineesCopy()
    {
        var terrain = new GameObject("Terrain").AddComponent<DeformableTerrain>();
        // Each bucket is set up by the service with the scene terrain, simulator mode and a
        // configuration file giving a particle weight of 10.
        var settings = new FileConfiguration(TempFile("SimuMine.cfg", "Configuration_ParticleWeight=10"));
        var (a, b) = Copies(go => BucketTests.BuildBucket(go).InitializedByService(terrain, Mode.Simulator, settings));
        // Cells 4 and 8 of the host's copy are filled; one period later the trainee's nine cells
        // match, with the rest at 0.
        b.GetComponent<BucketManager>().bucketCells[4].UpdateFillingPercent(62.5f);
        b.GetComponent<BucketManager>().bucketCells[8].UpdateFillingPercent(125f);
        Send(6);

        Assert.Equal(new[] { 0, 0, 0, 0, 62.5f, 0, 0, 0, 125f }, a.GetComponent<BucketManager>().bucketCells.Select(cell => cell.fillingPercent));
        // At 125% cell 8 is marked full on the receiving side too.
        Assert.True(a.GetComponent<BucketManager>().bucketCells[8].isFull);
    }

    [Fact]
    public void ParticleStatesOfTheHostReachTheTraineesCopy()
    {
        var (a, b) = Copies(go =>
        {
            var dust = Child(go, "Dust");
            dust.AddComponent<ParticleSystem>();
            dust.AddComponent<Renderer>().sharedMaterial = new Material();
        });
        // The host's system gets a lifetime multiplier of 2.5 and a start speed between the two
        // constants 1 and 3, then plays.
        var host = b.GetComponentInChildren<ParticleSystem>();
        var hostMain = host.main;
        hostMain.startLifetimeMultiplier = 2.5f;
        hostMain.startSpeed = new ParticleSystem.MinMaxCurve { mode = ParticleSystemCurveMode.TwoConstants, constantMin = 1f, constantMax = 3f };
        host.Play();
        // The trainee's emission starts off; one frame of a third of a second later it is on and
        // playing, with the host's lifetime and speed curve.
        var trainee = a.GetComponentInChildren<ParticleSystem>();
        var emission = trainee.emission;
        emission.enabled = false;
        Send(3);

        Assert.True(trainee.emission.enabled);
        Assert.True(trainee.isPlaying);
        Assert.Equal(2.5f, trainee.main.startLifetimeMultiplier);
        Assert.Equal(ParticleSystemCurveMode.TwoConstants, trainee.main.startSpeed.mode);
        Assert.Equal(3f, trainee.main.startSpeed.constantMax);
    }

    [Fact]
    public void LoadWeightLightsTrackSpeedsAndBlockColoursOfTheTraineesCopyReachTheRemoteCopy()
    {
        var (a, b) = Copies(go =>
        {
            var lights = go.AddComponent<LoadweightSystemDescriptor>();
            lights.GreenLight = Child(go, "Green");
            lights.YellowLight = Child(go, "Yellow");
            lights.RedLight = Child(go, "Red");
            var tracks = go.AddComponent<TracksDescriptor>();
            tracks.leftTrack = Child(go, "Left").AddComponent<Animator>();
            tracks.rightTrack = Child(go, "Right").AddComponent<Animator>();
            var block = Child(go, "Block").AddComponent<MaterialDescriptor>();
            block.Renderer = block.gameObject.AddComponent<Renderer>();
            block.BlockColors = new[] { Color.white, Color.red, Color.green };
        });
        // Green and red go off while yellow stays on, and the tracks get speeds 3 and -2.5. Colour
        // element 2 is Color.green in {white, red, green}; after one second the remote copy shows
        // all three.
        a.GetComponent<LoadweightSystemDescriptor>().GreenLight.SetActive(false);
        a.GetComponent<LoadweightSystemDescriptor>().RedLight.SetActive(false);
        a.GetComponent<TracksDescriptor>().leftTrack.SetFloat("Speed", 3f);
        a.GetComponent<TracksDescriptor>().rightTrack.SetFloat("Speed", -2.5f);
        a.GetComponentInChildren<MaterialDescriptor>().BlockColorElement = 2;
        Send(1);

        var lights = b.GetComponent<LoadweightSystemDescriptor>();
        Assert.Equal(new[] { false, true, false }, new[] { lights.GreenLight.activeSelf, lights.YellowLight.activeSelf, lights.RedLight.activeSelf });
        Assert.Equal(3f, b.GetComponent<TracksDescriptor>().leftTrack.GetFloat("Speed"));
        Assert.Equal(-2.5f, b.GetComponent<TracksDescriptor>().rightTrack.GetFloat("Speed"));
        Assert.Equal(Color.green, b.GetComponentInChildren<MaterialDescriptor>().Renderer.material.color);
        // Sending leaves the trainee's own yellow light as it was.
        Assert.True(a.GetComponent<LoadweightSystemDescriptor>().YellowLight.activeSelf);
    }

    [Fact]
    public void RemoteCopyOfALoadedBucketPropTakesTheSceneTerrainAndLeavesPhysicsToTheTrainee()
    {
        var terrain = new GameObject("Terrain").AddComponent<DeformableTerrain>();
        var (a, b) = Copies(go =>
        {
            go.AddComponent<MultiTag>().Tags.Add(Tags.AGXBucketProp);
            BucketTests.BuildBucket(go);
            go.AddComponent<AlgoryxRigidBodies>();
        });
        // After one step, the host's copy holds the nine bucket cells and a disabled kinematic
        // body. The trainee's copy keeps no cells and an enabled dynamic body.
        Host.Step();

        Assert.Equal(9, b.GetComponent<BucketManager>().bucketCells.Length);
        Assert.False(b.GetComponent<AGXUnity.RigidBody>().enabled);
        Assert.Equal(agx.RigidBody.MotionControl.KINEMATICS, b.GetComponent<AGXUnity.RigidBody>().MotionControl);
        Assert.Null(a.GetComponent<BucketManager>().bucketCells);
        Assert.True(a.GetComponent<AGXUnity.RigidBody>().enabled);
        Assert.Equal(agx.RigidBody.MotionControl.DYNAMICS, a.GetComponent<AGXUnity.RigidBody>().MotionControl);
    }

    [Fact]
    public void AgxSeatSwitchesOffThePhysicsPiecesOfRemoteCopiesOnly()
    {
        var (a, b) = Copies(go =>
        {
            Child(go, "Agx").AddComponent<AlgoryxInternalInterfaces>();
            Child(go, "Vpp").AddComponent<VPPIntegration>();
            Child(go, "Body");
        });
        // After one step the remote copy has its Agx and Vpp children deactivated while the plain
        // Body child stays; the trainee's copy keeps all three active.
        Host.Step();

        Assert.Equal(new[] { false, false, true }, new[] { "Agx", "Vpp", "Body" }.Select(name => b.transform.Find(name).gameObject.activeSelf));
        Assert.All(new[] { "Agx", "Vpp", "Body" }, name => Assert.True(a.transform.Find(name).gameObject.activeSelf));
    }
}
