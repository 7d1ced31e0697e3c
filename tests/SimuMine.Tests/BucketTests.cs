/*
 * Tests for the bucket and particle components, all on one DeformableTerrain. Particle creates
 * soil particles through the terrain's soil interface, Space.AddContact puts a particle in contact
 * with a Box geometry, and Granular.Removed lists the particles taken out of the granular system,
 * in order. Bucket builds a bucket with BuildBucket, records every OnMassVariation value in
 * massEvents and initializes it with a 10 kg particle weight. With the 1000 kg maximum and 800 kg
 * optimal load, that gives 100 and 80 particles.
 */
using System.Collections.Generic;
using System.Linq;
using AGXUnity;
using AGXUnity.Collide;
using AGXUnity.Model;
using TellaDor.Configuration;
using TellaDor.SimulatorModes;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.Components;
using Xunit;

public class BucketTests : TestScene
{
    private readonly DeformableTerrain terrain;

    public BucketTests()
    {
        terrain = new GameObject("Terrain").AddComponent<DeformableTerrain>();
        Particle(); // the terrain holds two particles already (AGX numbers them from 0)
        Particle();
    }

    /// <summary>
    /// Fetched through the terrain's soil interface on every access; the assertions read its
    /// Removed list and getParticle by id.
    /// </summary>
    private agx.GranularBodySystem Granular { get { return terrain.Native.getSoilSimulationInterface().getGranularBodySystem(); } }
    private static agxCollide.Space Space { get { return Simulation.Instance.Native.getSpace(); } }
    /// <summary>
    /// A new list for every test, since xUnit creates a new class instance for each test.
    /// </summary>
    private readonly List<float> massEvents = new List<float>();

    private agx.ParticlePtr Particle() { return terrain.Native.getSoilSimulationInterface().createSoilParticle(); }

    /// <summary>
    /// Every part gets a Box, which gives the component a native geometry that particles can be put
    /// in contact with.
    /// </summary>
    private static T Part<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.AddComponent<Box>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// load is the fraction passed to InitializedByService. The default 0.5 starts the bucket at 40
    /// particles (400 kg), which is half of the optimal 800 kg in 10 kg particles.
    /// </summary>
    private BucketManager Bucket(float load = 0.5f, System.Action<BucketManager> setUp = null)
    {
        var bucket = BuildBucket(new GameObject("Bucket"), setUp);
        bucket.GetComponent<BucketParticlesDetector>().OnMassVariation += mass => massEvents.Add(mass);
        bucket.InitializedByService(terrain, Mode.Simulator, new FileConfiguration(TempFile("SimuMine.cfg", "Configuration_ParticleWeight=10")), load);
        return bucket;
    }

    /// <summary>A 1000 kg bucket for 1000 kg of particles, with its area, bones, detector and effect, as its prefab holds it.</summary>
    internal static BucketManager BuildBucket(GameObject go, System.Action<BucketManager> setUp = null)
    {
        // The object stays inactive while its components are added and wired, so they only start,
        // on activation below, once all their fields are set.
        go.SetActive(false);
        go.AddComponent<AGXUnity.RigidBody>().MassProperties.Mass.Value = 1000;
        var areas = go.AddComponent<BucketAreasManager>();
        areas.bucketArea = Part<BuckektArea>("Area");
        Set(areas.bucketArea, "visual", areas.bucketArea.transform);
        var detector = go.AddComponent<BucketParticlesDetector>();
        var bucket = go.AddComponent<BucketManager>();
        bucket.bucketRB = go.GetComponent<AGXUnity.RigidBody>();
        var parameters = ScriptableObject.CreateInstance<DumperLoadParameters>();
        parameters.maxLoadWeight = 1000;
        parameters.optimalLoadWeight = 800;
        Set(bucket, "dumperLoadParameters", parameters);
        Set(bucket, "bucketAreasManager", areas);
        Set(bucket, "bucketParticlesDetector", detector);
        var bones = new GameObject("Bones").transform;
        // Nine piles with one bone each, one pile for each of the nine bucket cells.
        for (int i = 0; i < 9; i++)
        {
            var pile = new GameObject("Pile").transform;
            new GameObject("Bone").transform.SetParent(pile);
            pile.SetParent(bones);
        }
        bucket.DynamicSandPilesBonesRoot = bones;
        // These two values scale a cell's bone by how full the cell is. A cell holding 4 of 12
        // particles puts its bone at 1/3 × 1 high and 1/3 × 0.5 = 1/6 forward.
        bucket.maxPercentDif = 20;
        bucket.maxCellBoneHeight = 1;
        bucket.maxCellBoneForward = 0.5f;
        bucket.fxParticles = new[] { new GameObject("Dust").AddComponent<ParticleSystem>() };
        // setUp runs while the object is still inactive, so anything it adds is wired before
        // activation too.
        setUp?.Invoke(bucket);
        go.SetActive(true);
        Host.Step();
        return bucket;
    }

    /// <summary>
    /// Particle count of each cell in cell order, so a whole layout can be compared at once.
    /// </summary>
    private static int[] Cells(BucketManager bucket) { return bucket.bucketCells.Select(c => c.particlesContained).ToArray(); }

    /// <summary>
    /// The nine cells form a 3×3 grid: corner cell 0 links to 1, 3 and 4, and the middle cell 4
    /// links to all eight others. 100 particles over nine cells is about 11.1 each, and every cell
    /// is expected to hold up to 12.
    /// </summary>
    [Fact]
    public void BucketIsSetUpInNineConnectedCellsFromTheLoadParameters()
    {
        var bucket = Bucket();
        Assert.Equal(100, bucket.GetMaxPatricles());
        Assert.All(bucket.bucketCells, cell => Assert.Equal(12, cell.capacity));
        Assert.Equal(new[] { 1, 3, 4 }, bucket.bucketCells[0].connectedCells.Select(c => c.index));
        Assert.Equal(8, bucket.bucketCells[4].connectedCells.Length);
        Assert.Equal(40, bucket.GetCurrentNumOfParticles());
        Assert.All(bucket.bucketCells, cell => Assert.Equal(4, cell.particlesContained));
        AssertNear(new Vector3(0, 1 / 3f, 1 / 6f), bucket.bucketCells[4].boneReference.localPosition);
    }

    /// <summary>
    /// Two particles touch the bucket area at opposite corners and land in cells 0 and 8. Each is
    /// removed from the granular system and raises a mass event; the values 1 and 2 follow the
    /// particle total.
    /// </summary>
    [Fact]
    public void ParticlesTouchingTheBucketAreaBecomeLoadInTheirCell()
    {
        var bucket = Bucket(load: 0);
        var area = bucket.GetComponent<BucketAreasManager>().bucketArea;
        var first = Particle();
        var second = Particle();
        Space.AddContact(area.GetComponent<Box>().NativeGeometry, first, new agx.Vec3(0.3, 0, 0.3));
        Space.AddContact(area.GetComponent<Box>().NativeGeometry, second, new agx.Vec3(-0.3, 0, -0.3));
        Host.Step();
        Assert.Equal(new[] { 1, 0, 0, 0, 0, 0, 0, 0, 1 }, Cells(bucket));
        Assert.Equal(new[] { first, second }, Granular.Removed);
        Assert.Equal(new[] { 1f, 2f }, massEvents.Skip(massEvents.Count - 2));
        Assert.True(bucket.fxParticles[0].isPlaying);
        Host.Step();
        // After one more step the load is 2 particles × 10 kg = 20 kg, and the body weighs 1000 +
        // 20 kg.
        Assert.Equal(20f, bucket.GetCurrentLoad());
        Assert.Equal(1020f, bucket.bucketRB.MassProperties.Mass.Value);

        // Six more particles make eight in all, and the expected layout spreads them over cells 1
        // to 5 instead of one cell.
        for (int i = 0; i < 6; i++) bucket.AddParticle(1, 1);
        Assert.Equal(new[] { 1, 1, 1, 1, 2, 1, 0, 0, 1 }, Cells(bucket)); // a fuller cell spills into its neighbours
    }

    /// <summary>
    /// Starts from the default 0.5 load: 400 kg is half of the 800 kg optimal and 0.4 of the 1000
    /// kg maximum, the body weighs 1000 + 400 kg, and the last mass event is the count of 40.
    /// </summary>
    [Fact]
    public void LoadIsReportedAndSetFromOutside()
    {
        var bucket = Bucket();
        Host.Step();
        Assert.Equal(400f, bucket.LoadValue);
        Assert.Equal(50f, bucket.GetOptimalLoadPercent()); // 400 of the optimal 800 kg
        Assert.Equal(1000f, bucket.GetMaxLoad());
        Assert.Equal(0.8f, bucket.GetOptimalLoadInTons());
        Assert.Equal(0.4f, bucket.LoadValueNormalized);
        Assert.Equal(1400f, bucket.bucketRB.MassProperties.Mass.Value);
        Assert.Equal(40f, massEvents.Last());

        // SetPercentBucket(1) fills to the optimal load, not the maximum: 80 particles × 10 kg =
        // 800 kg, which is 0.8 normalized.
        bucket.SetLoadPercentage(1.25f, 3);
        Assert.True(bucket.IsFull());
        bucket.SetPercentBucket(1f);
        Assert.Equal(80, bucket.GetCurrentNumOfParticles());
        Assert.Equal(0.8f, bucket.LoadValueNormalized);
        // UpdateBucketCell sets cell 2 directly; 62.5 must put its bone at 0.5 and 0.25, half of
        // maxCellBoneHeight and of maxCellBoneForward.
        bucket.UpdateBucketCell(2, 62.5f);
        AssertNear(new Vector3(0, 0.5f, 0.25f), bucket.bucketCells[2].boneReference.localPosition);
        // ResetContent empties the bucket at once, but the optimal-load percent reads 0 only after
        // the next step.
        bucket.ResetContent();
        Assert.True(bucket.IsEmpty());
        Assert.Equal(0f, bucket.LoadValueNormalized);
        Host.Step();
        Assert.Equal(0f, bucket.GetOptimalLoadPercent());
    }

    /// <summary>
    /// With the hinge at 0.5 inside its 0 to 1 range, the test expects one particle fewer after
    /// every six steps and the smoke playing. Back at 0, no more particles leave and the smoke
    /// stops.
    /// </summary>
    [Fact]
    public void TiltingTheBedDumpsTheLoad()
    {
        var hinge = Constraint.Create(new GameObject("Bed"), ConstraintType.Hinge);
        hinge.GetController<RangeController>().Range = new RangeReal(0, 1);
        var emptying = new GameObject("Emptying").AddComponent<EmptyingParticleGenerator>();
        var smoke = new GameObject("Smoke").AddComponent<ParticleSystem>();
        Set(emptying, "fxParticlesEmptiyingSmoke", smoke);
        emptying.fxPaticlesEnable = true;
        // The dumper is wired in setUp, before activation, so the bucket finds it when it starts.
        var bucket = Bucket(setUp: b =>
        {
            var dumper = b.gameObject.AddComponent<DumperController>();
            Set(dumper, "bucketHinge", hinge);
            Set(b, "dumper", dumper);
            b.GetComponent<BucketAreasManager>().emptyingParticlesGenerator = emptying;
        });
        emptying.bucketManager = bucket;
        hinge.Native.Angle = 0.5;
        Host.Step(6);
        Assert.Equal(39, bucket.GetCurrentNumOfParticles());
        Assert.True(smoke.isPlaying);
        Host.Step(6);
        Assert.Equal(38, bucket.GetCurrentNumOfParticles());
        hinge.Native.Angle = 0;
        Host.Step(12);
        Assert.Equal(38, bucket.GetCurrentNumOfParticles());
        Assert.False(smoke.isPlaying);

        // A collider named like a soil particle entering the exit trigger takes one more particle
        // off the count and makes its hidden renderer visible again.
        var exit = new GameObject("Exit").AddComponent<BuckektAreaExit>();
        Set(exit, "bucketManager", bucket);
        var particle = new GameObject("SoilParticle_7").AddComponent<BoxCollider>();
        var renderer = particle.gameObject.AddComponent<Renderer>();
        renderer.enabled = false;
        Host.Send(exit, "OnTriggerEnter", particle);
        Assert.Equal(37, bucket.GetCurrentNumOfParticles());
        Assert.True(renderer.enabled);
    }

    /// <summary>
    /// The sink and the remover remove touching particles once they have a terrain. The shovel base
    /// does so only after its ShovelManager lists the terrain, so onShovel survives the first step.
    /// </summary>
    [Fact]
    public void SinksRemoveTheParticlesTouchingThem()
    {
        var sink = Part<ParticleSink>("Sink");
        sink.terrain = terrain;
        var remover = Part<ParticlesRemover>("Remover");
        Set(remover, "terrain", terrain);
        var shovel = new GameObject("Shovel").AddComponent<ShovelManager>();
        var shovelBase = Part<ShovelBaseRemover>("ShovelBase");
        Set(shovelBase, "shovelManager", shovel);
        Host.Step();
        var sunk = Particle();
        var removed = Particle();
        var onShovel = Particle();
        var untouched = Particle();
        Space.AddContact(sink.GetComponent<Box>().NativeGeometry, sunk, new agx.Vec3(0, 0, 0));
        Space.AddContact(remover.GetComponent<Box>().NativeGeometry, removed, new agx.Vec3(0, 0, 0));
        Space.AddContact(shovelBase.GetComponent<Box>().NativeGeometry, onShovel, new agx.Vec3(0, 0, 0));
        Host.Step();
        Assert.Equal(new[] { sunk, removed }, Granular.Removed);
        shovel.terrains = new List<DeformableTerrain> { terrain }; // the shovel is set up
        Host.Step();
        Assert.Equal(new[] { sunk, removed, onShovel }, Granular.Removed);
        // The particle with no contact stays in the granular system.
        Assert.NotNull(Granular.getParticle(untouched.Id));
    }

    /// <summary>
    /// The plain detector finds the scene's terrain by itself. The hopper needs
    /// SetDeformableTerrain before its contacts count; after that it removes two particles and
    /// raises 1 and then 2.
    /// </summary>
    [Fact]
    public void DetectorsRaiseMassEvents()
    {
        var plain = new GameObject("Detector").AddComponent<AGXParticlesDetector>();
        var hopper = Part<HopperParticlesDetector>("Hopper");
        hopper.OnMassVariation += mass => massEvents.Add(mass);
        Host.Step();
        Assert.Same(terrain, plain.terrain); // found in the scene
        hopper.SetDeformableTerrain(terrain);
        Space.AddContact(hopper.GetComponent<Box>().NativeGeometry, Particle(), new agx.Vec3(0, 0, 0));
        Space.AddContact(hopper.GetComponent<Box>().NativeGeometry, Particle(), new agx.Vec3(0, 0, 0));
        Host.Step();
        Assert.Equal(new[] { 1f, 2f }, massEvents);
        Assert.Equal(2, Granular.Removed.Count);
        plain.OnMassVariation += mass => massEvents.Add(mass);
        // CallOnMassVariation raises the event directly with the value it is given.
        plain.CallOnMassVariation(3);
        Assert.Equal(3f, massEvents.Last());
    }

    /// <summary>
    /// ClickOnGenerate(2) creates particle 2 at once, since ids 0 and 1 were made by the
    /// constructor, and particle 3 only after later steps. The generator at X 1 puts it at AGX X
    /// -1, and GenerateParticleAt and the emptying generator then create ids 4 and 5.
    /// </summary>
    [Fact]
    public void GeneratorsCreateSoilParticles()
    {
        var bucket = Bucket();
        var generator = new GameObject("Generator").AddComponent<ParticleGenerator>();
        generator.transform.position = new Vector3(1, 2, 3);
        Set(generator, "bucketManager", bucket);
        generator.ClickOnGenerate(2);
        Assert.Equal(-1, Granular.getParticle(2).Position.X); // into AGX's frame
        Assert.Null(Granular.getParticle(3));
        Host.Step(11);
        Assert.NotNull(Granular.getParticle(3));
        generator.GenerateParticleAt(new Vector3(4, 5, 6));
        Assert.Equal(-4, Granular.getParticle(4).Position.X);

        var emptying = new GameObject("Emptying").AddComponent<EmptyingParticleGenerator>();
        emptying.shovelManager = new GameObject("Shovel").AddComponent<ShovelManager>();
        // The emptying generator reaches the terrain through its shovel manager's terrain list.
        emptying.shovelManager.terrains = new List<DeformableTerrain> { terrain };
        emptying.ClickOnGenerate(1);
        Assert.NotNull(Granular.getParticle(5));
    }

    /// <summary>
    /// The shovel's tool collection in each terrain holds its own inner-body particles, 3 in the
    /// first terrain and 5 in the second, and MultipleShovelLoad reports them as p1 and p2.
    /// </summary>
    [Fact]
    public void ShovelLoadIsProbedInEachTerrain()
    {
        var second = new GameObject("Terrain2").AddComponent<DeformableTerrain>();
        var shovel = new GameObject("Shovel").AddComponent<DeformableTerrainShovel>();
        var probe = new GameObject("Probe").AddComponent<MultipleShovelLoad>();
        probe.terrain = new[] { terrain, second };
        probe.terrain1 = terrain;
        probe.terrain2 = second;
        probe.shovel = shovel;
        terrain.Native.getToolCollection(shovel.Native).getSoilParticleAggregate().InnerBodyParticles.AddRange(new[] { Particle(), Particle(), Particle() });
        second.Native.getToolCollection(shovel.Native).getSoilParticleAggregate().InnerBodyParticles.AddRange(Enumerable.Range(0, 5).Select(i => Particle()));
        Host.Step();
        Assert.Equal(3f, probe.p1);
        Assert.Equal(5f, probe.p2);
    }

    /// <summary>
    /// The 1100 particles are expected in two draws, one of 1023 and one of the remaining 77.
    /// </summary>
    [Theory]
    [InlineData(1100, new[] { 1023, 77 })]
    public void ParticleRendererDrawsTheDecodedParticles(int particles, int[] draws)
    {
        var compressor = new TransformDataCompressor();
        var renderer = new GameObject("Renderer").AddComponent<ParticleDataRenderer>();
        renderer.Init(compressor, new Mesh(), new Material(), 2000, 0.2f, false);
        // A snapshot puts particle i at (x, i, 0), unrotated, at half scale; the snapshots at x 0
        // and x 10 get times 1.0 and 1.5.
        TransformDataCompressor.ProcessedTransformData[] At(float x) => Enumerable.Range(0, particles).Select(i =>
            new TransformDataCompressor.ProcessedTransformData { newPosition = new Vector3(x, i, 0), newRotation = Quaternion.identity, newScale = 0.5f }).ToArray();
        compressor.SetProcessedData(At(0), 1.0f);
        compressor.SetProcessedData(At(10), 1.5f);
        Host.Step(26);
        Assert.Equal(draws, Graphics.Drawings.Skip(Graphics.Drawings.Count - draws.Length).Select(d => d.count));
        // In the first of the final draws, particle 1's matrix maps the origin to (0, 1, 0), the
        // position in the x 0 snapshot.
        AssertNear(new Vector3(0, 1, 0), Graphics.Drawings[Graphics.Drawings.Count - draws.Length].matrices[1].MultiplyPoint3x4(Vector3.zero));

        renderer.Pause = true;
        int drawn = Graphics.Drawings.Count;
        Host.Step();
        Assert.Equal(draws, Graphics.Drawings.Skip(drawn).Select(d => d.count)); // paused, the particles stay where they are
    }
}
