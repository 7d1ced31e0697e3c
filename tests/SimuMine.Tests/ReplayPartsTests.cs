using System;
using System.IO;
using System.Linq;
using TellaDor.Graphics;
using TellaDor.Services;
using TellaDor.Services.EnvironmentService;
using TellaDor.Services.EnvironmentService.EnvironmentParams;
using TellaDor.Services.Registry;
using TellaDor.Services.Replay;
using TellaDor.Vehicles;
using UnityEngine;
using VehicleDynamics.ComponentBasedModel;
using Xunit;
using Zenject;

/// <summary>Each part's recorder records what the part shows in the simulation seat, and its player shows it again in the replay seat.</summary>
public class ReplayPartsTests : TestScene
{
    private readonly string file = Path.Combine(Path.GetTempPath(), "simumine-tests", Guid.NewGuid().ToString("N") + ".smr");
    private SceneContext simulation;

    private string Settings(string mode, bool agx)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        return "SimMode=" + mode + "\nAlgorix_Enabled=" + agx + "\nReplay_File=" + file + "\nBasicScenerySetting.unusedAssetsPosition=0,-1000,0\n";
    }

    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        var child = Child(parent, name);
        return child.GetComponent<T>() ?? child.AddComponent<T>();
    }

    /// <summary>A replay object (id 7, template "part") that build gives its parts, in the recorded scene and as the replay seat's template.</summary>
    private static GameObject Part(string name, bool active, Action<GameObject> build)
    {
        var part = new GameObject(name);
        part.SetActive(false);
        var identity = part.AddComponent<RegistrableIdentity>();
        identity.Guid = "part";
        identity.RegisteredTypes.Add(RegistryType.Replay);
        identity.InstanceID = 7;
        build(part);
        part.SetActive(active);
        return part;
    }

    /// <summary>Records steps 0 to last (act runs before each), ends the exercise, then loads the replay and shows an index.</summary>
    private GameObject RecordAndReplay(Action<GameObject> build, Action<GameObject, int> act, int last, int shown, string name = "Part", bool agx = false)
    {
        Time.fixedDeltaTime = 0.03125f;
        var original = Part(name, true, build);
        simulation = StartContext(Settings("Simulator", agx));
        for (int k = 0; k <= last; k++)
        {
            act(original, k);
            Host.Step();
        }
        simulation.Container.Resolve<IOrchestrator>().InvokeEndExercise();
        Host.Clear();
        Part(name, false, build);
        var replay = (ReplaySceneService)StartContext(Settings("Replay", agx)).Container.Resolve<ISceneReplayService>();
        Host.Step();
        replay.RewindToIndex(shown / (float)replay.LastReplayIndex);
        return replay.GetReplayObjectById(7);
    }

    [Fact]
    public void DumperAndDollyTransformsPlayBackAndTheTemplateStays()
    {
        var copy = RecordAndReplay(part =>
        {
            var dumper = part.AddComponent<DumperDescriptor>();
            dumper.dumpAxis = Child<Transform>(part, "Axis");
            dumper.telescopicCylinder.axis = Child<Transform>(part, "CylinderAxis");
            dumper.telescopicCylinder.link = Child<Transform>(part, "Link");
            dumper.telescopicCylinder.pistons = new[] { new DumperDescriptor.Piston { t = Child<Transform>(part, "Piston") } };
            part.AddComponent<DollyDescriptor>().Dollies.Add(Child<Transform>(part, "Dolly"));
        }, (part, k) =>
        {
            part.GetComponent<DumperDescriptor>().telescopicCylinder.pistons[0].t.position = new Vector3(0, k, 0);
            part.GetComponent<DollyDescriptor>().Dollies[0].position = new Vector3(k, 0, 0);
        }, 42, 42);

        AssertNear(new Vector3(0, 42, 0), copy.GetComponent<DumperDescriptor>().telescopicCylinder.pistons[0].t.position);
        AssertNear(new Vector3(42, 0, 0), copy.GetComponent<DollyDescriptor>().Dollies[0].position);
        AssertNear(Vector3.zero, UnityEngine.Object.FindObjectsOfType<DumperDescriptor>(true).Single(d => d.gameObject != copy).telescopicCylinder.pistons[0].t.position);
    }

    [Fact]
    public void CameraPivotPlaysBackWithoutItsPhysics()
    {
        var copy = RecordAndReplay(part =>
        {
            part.AddComponent<CameraPivotDescritor>();
            part.AddComponent<Rigidbody>();
            Child<Transform>(part, "Camera");
        }, (part, k) => part.transform.GetChild(0).position = new Vector3(k, 1, 0), 8, 8);
        Host.Step();

        AssertNear(new Vector3(8, 1, 0), copy.transform.GetChild(0).position);
        Assert.Null(copy.GetComponent<Rigidbody>());
        Assert.NotNull(copy.transform.GetChild(0).GetComponent<ReplayCameraDescriptor>());
    }

    [Fact]
    public void DumperBedRotationAndLoadMoundsPlayBack()
    {
        var copy = RecordAndReplay(part =>
        {
            part.AddComponent<DumperVPPDescriptor>().BucketTransform = Child<Transform>(part, "Bed");
            part.AddComponent<LoadHandler>().sandMounds = new[] { Child<Transform>(part, "Low").gameObject, Child<Transform>(part, "High").gameObject };
            part.GetComponent<LoadHandler>().sandMounds[1].SetActive(false);
        }, (part, k) =>
        {
            if (k != 5) return;
            part.GetComponent<DumperVPPDescriptor>().BucketTransform.eulerAngles = new Vector3(30, 0, 0);
            part.GetComponent<LoadHandler>().SetPercentBucket(1);
        }, 16, 16);

        AssertNear(new Vector3(30, 0, 0), copy.GetComponent<DumperVPPDescriptor>().BucketTransform.eulerAngles);
        Assert.Equal(new[] { false, true }, copy.GetComponent<LoadHandler>().sandMounds.Select(mound => mound.activeSelf));
    }

    [Fact]
    public void PlatesAndCircuitLineSetUpOnceAtTheStart()
    {
        var copy = RecordAndReplay(part =>
        {
            foreach (var name in new[] { "FrontPlate", "RearPlate" })
            {
                var plate = Child<PlateDescriptor>(part, name);
                plate.TransformPivots.Add(new VehicleTextureDescriptor.TransformPivot { Pivot = Child<Transform>(plate.gameObject, "Pivot") });
            }
            part.AddComponent<CircuitLineRendererDescriptor>().circuitLineRenderer = Child<LineRenderer>(part, "Line");
        }, (part, k) =>
        {
            if (k != 0) return;
            var plates = part.GetComponentsInChildren<PlateDescriptor>();
            plates[0].TransformPivots[0].ObjectPositionY = 3;
            plates[1].TransformPivots[0].ObjectPositionY = 7;
            var line = part.GetComponent<CircuitLineRendererDescriptor>().circuitLineRenderer;
            line.positionCount = 2;
            line.SetPositions(new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) });
            line.startWidth = 0.5f;
            line.material.color = Color.red;
        }, 2, 0);

        Assert.Equal(new[] { 3f, 7f }, copy.GetComponentsInChildren<PlateDescriptor>().Select(plate => plate.TransformPivots[0].Pivot.localPosition.y));
        var replayed = copy.GetComponent<CircuitLineRendererDescriptor>().circuitLineRenderer;
        var points = new Vector3[2];
        Assert.Equal(2, replayed.GetPositions(points));
        AssertNear(new Vector3(4, 5, 6), points[1]);
        Assert.Equal(0.5f, replayed.endWidth);
        Assert.Equal(Color.red, replayed.material.color);
    }

    [Fact]
    public void EnvironmentChangesPlayBackOnTheReplaySeatsEnvironment()
    {
        RecordAndReplay(part => part.AddComponent<ReplayServicesDescriptor>(), (part, k) =>
        {
            if (k == 10) simulation.Container.Resolve<IEnvironmentService>().SetModifier(TDaytime.Night);
        }, 16, 16, "ReplayServices");

        Assert.Equal(TDaytime.Night, UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<IEnvironmentService>().EnvironmentConfig.CurrentDaytime);
    }

    [Fact]
    public void CyclistAnimationPlaysBack()
    {
        var copy = RecordAndReplay(part => part.AddComponent<JALTALORTrafficVehicleGraphicsDescriptor>().VehicleAnimator = Child<Animator>(part, "Model"),
            (part, k) => { if (k == 5) part.GetComponentInChildren<Animator>().SetFloat(ReplayCyclistUtils.TurningCoefId, 0.8f); }, 16, 16, "Cyclist_1");

        Assert.Equal(0.8f, copy.GetComponentInChildren<Animator>().GetFloat(ReplayCyclistUtils.TurningCoefId), 5);
    }

    [Fact]
    public void RotaryLightsPlayBackOnTheirSlots()
    {
        var copy = RecordAndReplay(part =>
        {
            part.AddComponent<UserVehicle>();
            part.AddComponent<ConfigurableVehicle>();
            var lights = part.AddComponent<VehicleLightsDescriptor>();
            lights.RotatingLights.Add(Child<Transform>(part, "Beacon").gameObject);
            lights.Vehicle = part;
            Child<Animator>(part, "Model");
            part.AddComponent<SelectionRotatingLightContainerDescriptor>().selectionRotatingLightContainers.Add(Child<Transform>(part, "Slot"));
            part.transform.Find("Slot").localPosition = new Vector3(0, 3, 0);
        }, (part, k) => { if (k == 9) part.GetComponentInChildren<Animator>().SetBool("Rotate", true); }, 16, 16, "UserVehicle", agx: true);

        Assert.True(copy.GetComponentInChildren<Animator>().GetBool("Rotate"));
        Assert.Same(copy.transform.Find("Slot"), copy.GetComponent<VehicleLightsDescriptor>().RotatingLights[0].transform.parent);
    }

    [Fact]
    public void BladeDustShapePlaysBack()
    {
        var copy = RecordAndReplay(part =>
        {
            part.AddComponent<BladeParticlesFXManager>();
            Child<ParticleSystem>(part, "Dust");
        }, (part, k) =>
        {
            if (k != 5) return;
            var dust = part.GetComponentInChildren<ParticleSystem>();
            dust.Play();
            var shape = dust.shape;
            shape.position = new Vector3(1, 2, 3);
        }, 10, 10);

        var replayed = copy.GetComponentInChildren<ParticleSystem>();
        Assert.True(replayed.isPlaying);
        AssertNear(new Vector3(1, 2, 3), replayed.shape.position);
    }

    [Fact]
    public void ConnectedPeerIsHiddenUntilItWasConnected()
    {
        var copy = RecordAndReplay(part => part.AddComponent<MultiTag>().Tags.Add(Tags.ReplayConnectedStatus), (part, k) => { }, 9, 0);
        Assert.False(copy.activeSelf);
        var replay = (ReplaySceneService)UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<ISceneReplayService>();
        replay.RewindToIndex(1f);
        Assert.True(copy.activeSelf);
    }

    [Fact]
    public void DugTerrainPlaysBackThroughTheReplaySeatsTerrainService()
    {
        Func<bool, GameObject> vehicle = active =>
        {
            var model = TerrainTests.Vehicle().gameObject;
            model.SetActive(false);
            var identity = model.AddComponent<RegistrableIdentity>();
            identity.Guid = "vehicle";
            identity.RegisteredTypes.Add(RegistryType.Replay);
            model.AddComponent<MultipleTransformsDescriptor>().transforms.Add(model.transform);
            model.SetActive(active);
            return model;
        };
        var settings = TerrainTests.Settings + "Configuration_Terrain_Record_Interval=0.5\n";
        Time.fixedDeltaTime = 0.03125f;
        var terrain = TerrainTests.UnityTerrain(0).gameObject.AddComponent<AGXUnity.Model.DeformableTerrain>();
        vehicle(true);
        TerrainTests.Service<TellaDor.Services.DeformableTerrains.DeformableTerrainAGXService>();
        Part("ReplayServices", true, part => part.AddComponent<ReplayServicesDescriptor>());
        simulation = StartContext(Settings("Simulator", true) + settings);
        for (int k = 0; k <= 30; k++)
        {
            // digging for longer than the recorder's 0.5 s interval
            if (k >= 5 && k <= 25) for (int i = 10; i <= 15; i++) for (int j = 10; j <= 15; j++) terrain.Native.SetHeight(i, j, 2.5);
            Host.Step();
        }
        var recorded = simulation.Container.Resolve<IDeformableTerrainsOperationsService>().TerrainManager.GetTerrainHeights(0);
        simulation.Container.Resolve<IOrchestrator>().InvokeEndExercise();
        Host.Clear();

        var replayed = TerrainTests.UnityTerrain(0);
        vehicle(false);
        var service = TerrainTests.Service<TellaDor.Services.DeformableTerrains.DeformableTerrainService>();
        Part("ReplayServices", true, part => part.AddComponent<ReplayServicesDescriptor>());
        var replay = (ReplaySceneService)StartContext(Settings("Replay", true) + settings).Container.Resolve<ISceneReplayService>();
        Host.Step();
        Assert.Empty(service.TerrainManager.ModifiedVerticesSinceConnection(0));
        replay.RewindToIndex(1f);
        Assert.Equal(recorded, replayed.terrainData.GetHeights(0, 0, 33, 33));
    }
}
