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
    /// <summary>
    /// Each test instance gets its own replay file, so runs never read each other's recordings.
    /// </summary>
    private readonly string file = Path.Combine(Path.GetTempPath(), "simumine-tests", Guid.NewGuid().ToString("N") + ".smr");
    private SceneContext simulation;

    private string Settings(string mode, bool agx)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // bool turns into "True" or "False" here.
        return "SimMode=" + mode + "\nAlgorix_Enabled=" + agx + "\nReplay_File=" + file + "\nBasicScenerySetting.unusedAssetsPosition=0,-1000,0\n";
    }

    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        var child = Child(parent, name);
        // An existing component is reused. A Transform always exists, so Child<Transform> just
        // returns the child's transform.
        return child.GetComponent<T>() ?? child.AddComponent<T>();
    }

    /// <summary>A replay object (its template is its name) that build gives its parts, in the recorded scene and as the replay seat's template.</summary>
    private static GameObject Part(string name, bool active, Action<GameObject> build)
    {
        var part = new GameObject(name);
        // The object stays inactive until its identity and parts are set, so no component wakes
        // before the Guid and replay type exist.
        part.SetActive(false);
        var identity = part.AddComponent<RegistrableIdentity>();
        identity.Guid = name;
        identity.RegisteredTypes.Add(RegistryType.Replay);
        build(part);
        part.SetActive(active);
        return part;
    }

    /// <summary>Records the parts over steps 0 to last in the simulation seat (each act runs before each step), ends the exercise, then loads the replay; their copies, in order.</summary>
    private GameObject[] RecordAndReplay(int last, params (string name, Action<GameObject> build, Action<GameObject, int> act)[] parts)
    {
        // 1/32 s steps: the 61 steps of a 60-step recording cover about 1.9 s.
        Time.fixedDeltaTime = 0.03125f;
        var originals = parts.Select(part => Part(part.name, true, part.build)).ToArray();
        simulation = StartContext(Settings("Simulator", true));
        for (int k = 0; k <= last; k++)
        {
            for (int i = 0; i < parts.Length; i++) parts[i].act(originals[i], k);
            Host.Step();
        }
        simulation.Container.Resolve<IOrchestrator>().InvokeEndExercise();
        // Instance IDs are read before Host.Clear, since the replay finds its copies by these IDs.
        var ids = originals.Select(original => original.GetComponent<RegistrableIdentity>().InstanceID).ToArray();
        Host.Clear();
        // The templates stay inactive. Only the copies the replay makes from them become active.
        foreach (var part in parts) Part(part.name, false, part.build);
        replay = (ReplaySceneService)StartContext(Settings("Replay", true)).Container.Resolve<ISceneReplayService>();
        Host.Step();
        return ids.Select(replay.GetReplayObjectById).ToArray();
    }

    private ReplaySceneService replay;

    [Fact]
    public void SessionOfSeveralObjectsPlaysBackEachPart()
    {
        var copies = RecordAndReplay(60,
            ("UserVehicle", part =>
            {
                part.AddComponent<UserVehicle>();
                part.AddComponent<ConfigurableVehicle>();
                var lights = part.AddComponent<VehicleLightsDescriptor>();
                lights.RotatingLights.Add(Child<Transform>(part, "Beacon").gameObject);
                lights.Vehicle = part;
                Child<Animator>(part, "Model");
                part.AddComponent<SelectionRotatingLightContainerDescriptor>().selectionRotatingLightContainers.Add(Child<Transform>(part, "Slot"));
            }, (part, k) => { if (k == 20) part.GetComponentInChildren<Animator>().SetBool("Rotate", true); }),
            ("Dumper", part =>
            {
                var dumper = part.AddComponent<DumperDescriptor>();
                dumper.dumpAxis = Child<Transform>(part, "Axis");
                dumper.telescopicCylinder.axis = Child<Transform>(part, "CylinderAxis");
                dumper.telescopicCylinder.link = Child<Transform>(part, "Link");
                dumper.telescopicCylinder.pistons = new[] { new DumperDescriptor.Piston { t = Child<Transform>(part, "Piston") } };
                part.AddComponent<DollyDescriptor>().Dollies.Add(Child<Transform>(part, "Dolly"));
                part.AddComponent<DumperVPPDescriptor>().BucketTransform = Child<Transform>(part, "Bed");
                part.AddComponent<LoadHandler>().sandMounds = new[] { Child<Transform>(part, "Low").gameObject, Child<Transform>(part, "High").gameObject };
                part.GetComponent<LoadHandler>().sandMounds[1].SetActive(false);
            }, (part, k) =>
            {
                // k / 20 is integer division, so the level is 0 for steps 0–19, 1 for 20–39 and 2
                // for 40–60.
                part.GetComponent<DumperDescriptor>().telescopicCylinder.pistons[0].t.position = new Vector3(0, k / 20, 0);
                part.GetComponent<DollyDescriptor>().Dollies[0].position = new Vector3(k / 20, 0, 0);
                part.GetComponent<DumperVPPDescriptor>().BucketTransform.eulerAngles = new Vector3(10 * (k / 20), 0, 0);
                if (k == 20) part.GetComponent<LoadHandler>().SetPercentBucket(1);
            }),
            ("CameraPivot", part =>
            {
                part.AddComponent<CameraPivotDescritor>();
                part.AddComponent<Rigidbody>();
                Child<Transform>(part, "Camera");
            }, (part, k) => part.transform.GetChild(0).position = new Vector3(k / 20, 1, 0)),
            ("ReplayServices", part => part.AddComponent<ReplayServicesDescriptor>(), (part, k) =>
            {
                if (k != 20) return;
                simulation.Container.Resolve<IEnvironmentService>().SetModifier(TModifier.Dust, true);
                simulation.Container.Resolve<IEnvironmentService>().SetModifier(TDaytime.Night);
            }),
            ("Cyclist_1", part => part.AddComponent<JALTALORTrafficVehicleGraphicsDescriptor>().VehicleAnimator = Child<Animator>(part, "Model"), (part, k) =>
            {
                if (k == 16 || k == 48) part.GetComponentInChildren<Animator>().SetFloat(ReplayCyclistUtils.TurningCoefId, k == 16 ? 0.8f : 0);
            }),
            ("BladeDust", part =>
            {
                part.AddComponent<BladeParticlesFXManager>();
                Child<ParticleSystem>(part, "Dust").Play();
            }, (part, k) =>
            {
                var shape = part.GetComponentInChildren<ParticleSystem>().shape;
                shape.position = new Vector3(0, k / 20, 0);
            }),
            ("Peer", part => part.AddComponent<MultiTag>().Tags.Add(Tags.ReplayConnectedStatus), (part, k) => { }),
            ("Truck", part =>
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
                plates[0].TransformPivots[0].Pivot.localPosition = new Vector3(0, 3, 0);
                plates[1].TransformPivots[0].Pivot.localPosition = new Vector3(0, 7, 0);
                var line = part.GetComponent<CircuitLineRendererDescriptor>().circuitLineRenderer;
                line.positionCount = 2;
                line.SetPositions(new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) });
                line.startWidth = 0.5f;
                line.material.color = Color.red;
            }));

        var environment = UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<IEnvironmentService>().EnvironmentConfig;
        Assert.Equal(8, copies.Distinct().Count());
        // Indices 0 and 10 fall before the change at step 20, and 30 and 45 after it. Visiting 10
        // last checks that rewinding backwards restores older values.
        foreach (int index in new[] { 0, 30, 45, 10 })
        {
            // RewindToIndex takes a fraction of the last index.
            replay.RewindToIndex(index / (float)replay.LastReplayIndex);
            int level = index / 20;
            Assert.Equal(index >= 30, copies[0].GetComponentInChildren<Animator>().GetBool("Rotate"));
            AssertNear(new Vector3(0, level, 0), copies[1].GetComponent<DumperDescriptor>().telescopicCylinder.pistons[0].t.position);
            AssertNear(new Vector3(level, 0, 0), copies[1].GetComponent<DollyDescriptor>().Dollies[0].position);
            AssertNear(new Vector3(10 * level, 0, 0), copies[1].GetComponent<DumperVPPDescriptor>().BucketTransform.eulerAngles);
            Assert.Equal(new[] { index < 30, index >= 30 }, copies[1].GetComponent<LoadHandler>().sandMounds.Select(mound => mound.activeSelf));
            AssertNear(new Vector3(level, 1, 0), copies[2].transform.GetChild(0).position);
            Assert.Equal(index >= 30, environment.CurrentModifierEventsState.Any(modifier => modifier.Key == TModifier.Dust && modifier.Value));
            Assert.Equal(index >= 30 ? TDaytime.Night : TDaytime.Morning, environment.CurrentDaytime);
            // At index 10 this is 0.8 × 10 / 16 = 0.5, and at index 30 it is 0.8 × 18 / 32 = 0.45.
            Assert.Equal(index < 16 ? 0.8f * index / 16 : 0.8f * (48 - index) / 32, copies[4].GetComponentInChildren<Animator>().GetFloat(ReplayCyclistUtils.TurningCoefId), 5); // written at 0, 16 and 48, interpolated between
            AssertNear(new Vector3(0, level, 0), copies[5].GetComponentInChildren<ParticleSystem>().shape.position);
            // The connected-status object only shows once the replay has moved past index 0.
            Assert.Equal(index > 0, copies[6].activeSelf);
            // The plates were set only at step 0, so every index must show them unchanged.
            Assert.Equal(new[] { 3f, 7f }, copies[7].GetComponentsInChildren<PlateDescriptor>().Select(plate => plate.TransformPivots[0].Pivot.localPosition.y));
        }
        // The inactive template left in the scene keeps its own piston at zero. Playback writes
        // only to the copy.
        AssertNear(Vector3.zero, UnityEngine.Object.FindObjectsOfType<DumperDescriptor>(true).Single(d => d.gameObject != copies[1]).telescopicCylinder.pistons[0].t.position);
        // The camera pivot's copy loses its Rigidbody, and its camera child gains
        // ReplayCameraDescriptor.
        Assert.Null(copies[2].GetComponent<Rigidbody>());
        Assert.NotNull(copies[2].transform.GetChild(0).GetComponent<ReplayCameraDescriptor>());
        // The beacon is moved under the Slot child on the replay copy.
        Assert.Same(copies[0].transform.Find("Slot"), copies[0].GetComponent<VehicleLightsDescriptor>().RotatingLights[0].transform.parent);
        Assert.True(copies[5].GetComponentInChildren<ParticleSystem>().isPlaying);
        var points = new Vector3[2];
        Assert.Equal(2, copies[7].GetComponent<CircuitLineRendererDescriptor>().circuitLineRenderer.GetPositions(points));
        AssertNear(new Vector3(4, 5, 6), points[1]);
        Assert.Equal(0.5f, copies[7].GetComponent<CircuitLineRendererDescriptor>().circuitLineRenderer.endWidth);
        Assert.Equal(Color.red, copies[7].GetComponent<CircuitLineRendererDescriptor>().circuitLineRenderer.material.color);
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
        // A 0.5 s interval is 16 steps of 1/32 s. Digging from step 5 to 25 lasts 21 steps, longer
        // than one interval.
        var settings = TerrainTests.Settings + "Configuration_Terrain_Record_Interval=0.5\n";
        Time.fixedDeltaTime = 0.03125f;
        var terrain = TerrainTests.UnityTerrain(0).gameObject.AddComponent<AGXUnity.Model.DeformableTerrain>();
        var second = TerrainTests.UnityTerrain(1).gameObject.AddComponent<AGXUnity.Model.DeformableTerrain>();
        vehicle(true);
        TerrainTests.Service<TellaDor.Services.DeformableTerrains.DeformableTerrainAGXService>();
        Part("ReplayServices", true, part => part.AddComponent<ReplayServicesDescriptor>());
        simulation = StartContext(Settings("Simulator", true) + settings);
        for (int k = 0; k <= 30; k++)
        {
            // digging both terrains at once for longer than the recorder's 0.5 s interval, then the second one is reset
            if (k >= 5 && k <= 25) for (int i = 10; i <= 15; i++) for (int j = 10; j <= 15; j++) { terrain.Native.SetHeight(i, j, 2.5); second.Native.SetHeight(i, j, 1.0); }
            // Only terrain 1 is reset, two steps after digging stops, so the replay must show it
            // flat again.
            if (k == 27) simulation.Container.Resolve<IDeformableTerrainsOperationsService>().TerrainManager.ResetDeformableTerrainHeights(1);
            Host.Step();
        }
        var recorded = simulation.Container.Resolve<IDeformableTerrainsOperationsService>().TerrainManager.GetTerrainHeights(0);
        // The initial heights of terrain 1 are what its replay must end with after the reset.
        var flat = simulation.Container.Resolve<IDeformableTerrainsOperationsService>().TerrainManager.InitialHeights[1];
        simulation.Container.Resolve<IOrchestrator>().InvokeEndExercise();
        Host.Clear();

        var replayed = TerrainTests.UnityTerrain(0);
        var replayedSecond = TerrainTests.UnityTerrain(1);
        // The vehicle exists in the replay scene under the same Guid but stays inactive.
        vehicle(false);
        // The replay seat uses the plain terrain service, not the AGX one used while recording.
        var service = TerrainTests.Service<TellaDor.Services.DeformableTerrains.DeformableTerrainService>();
        Part("ReplayServices", true, part => part.AddComponent<ReplayServicesDescriptor>());
        var replay = (ReplaySceneService)StartContext(Settings("Replay", true) + settings).Container.Resolve<ISceneReplayService>();
        Host.Step();
        // No vertex counts as modified before the replay has been rewound.
        Assert.Empty(service.TerrainManager.ModifiedVerticesSinceConnection(0));
        // Rewinding to 1 goes to the last recorded index, after the reset of terrain 1.
        replay.RewindToIndex(1f);
        // Both terrains are compared over a 33 × 33 grid of heights.
        Assert.Equal(recorded, replayed.terrainData.GetHeights(0, 0, 33, 33));
        Assert.Equal(flat, replayedSecond.terrainData.GetHeights(0, 0, 33, 33));
    }
}
