/*
 * Tracks the soil in a dumper bucket as a particle count, split over a 3 by 3 grid of BucketCell
 * objects, and turns that count into rigid body mass, a normalized load and a load percent. Setup
 * runs through BucketManagerInitalize. Start reaches it in scenes whose name contains
 * "test_scene"; elsewhere InitBucket or an InitializedByService overload reaches it.
 * particleWeight must be set before setup, since the particle limit divides by it. Each frame,
 * Update drains particles while the bucket is tilted, reconciles the total with the cells, sets
 * the body mass and refreshes the load. LateUpdate passes AGX particle–geometry contacts to the
 * bucket area.
 */
using System;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.Components;
using TellaDor.Configuration;
using Zenject;
using TellaDor.SimulatorModes;


#pragma warning disable 0414
public class BucketManager : BaseVehicleComponent, ILoadManager, ILoad
{
    public bool showCollider;
    public AGXUnity.Model.DeformableTerrain terrain;

    [SerializeField]
    private BucketAreasManager bucketAreasManager;
    public ParticleSystem[] fxParticles;


    [SerializeField]
    private DumperController dumper;
    [SerializeField]
    private SimpleDumperController simpleDumper;
    public AGXUnity.RigidBody bucketRB;

    [SerializeField]
    private float particleWeight;
    [SerializeField]
    private float maxHeightDeltaReachesPerArea = 1.5f;
    [SerializeField]
    private float bucketWidth = 0.50f;

    [SerializeField]
    private BucketParticlesDetector bucketParticlesDetector;

    [SerializeField]
    private DumperLoadParameters dumperLoadParameters;


    [SerializeField]
    private Transform rootPrefabTransform;

    [SerializeField]
    GameObject[] sandMounds;


    public int maxParticlesAllowed;
    /// <summary>
    /// Smallest fill drop, on the cells' 125-based scale, that makes a cell pass a new particle to
    /// a neighbour.
    /// </summary>
    [Range(0, 100)]
    public int maxPercentDif;
    private float bucketHalfWidth;
    /// <summary>
    /// Share of maxParticlesAllowed from 0 to 1, pinned to 1 once the count reaches the limit.
    /// LoadPercent is the same value times 100.
    /// </summary>
    public float LoadValueNormalized { get; private set; }
    public float LoadPercent { get; private set; }
    /// <summary>
    /// Manager-side total. It can differ from the sum of the cells, for example after
    /// SetParticlesContained leaves a remainder, and it is zeroed once every cell is empty.
    /// </summary>
    [SerializeField]
    private int particlesContained;


    public float LoadValue
    {
        get
        {
            return currentLoad;
        }
    }

    public float MaxLoad
    {
        get
        {
            return dumperLoadParameters.maxLoadWeight;
        }
    }

    public float OptimalLoad
    {
        get
        {
            return dumperLoadParameters.optimalLoadWeight;
        }
    }

    public float LoadNormalized
    {
        get
        {
            return LoadValueNormalized;
        }
    }

    /// <summary>
    /// Used both as the normalized tilt a dumper must exceed and as the seconds between emptying
    /// steps.
    /// </summary>
    private const float intervalToCheckEmptying = 0.1f;
    /// <summary>
    /// Seconds a fully tilted bucket takes to empty maxParticlesAllowed; it sets
    /// emptyingCoeficient.
    /// </summary>
    private const float timeMaxToDownload = 10f;
    private float emptyingCoeficient;
    private float currentTime;
    public float maxCellBoneHeight;
    public float maxCellBoneForward;

    /// <summary>
    /// Body mass read at initialization; the load is added on top of it every frame.
    /// </summary>
    private float emptyBucketWeight;
    private float currentLoad;
    private bool initialized = false;
    private bool isTestScene;
    [HideInInspector]
    public BucketCell[] bucketCells;
    private int numOfCellsWidht;
    private int numOfCellsDepth;
    private float _percentBucket = 0f;

    [SerializeField]
    private Transform dynamicSandPilesBonesRoot;

    public bool BucketCellsInstantiated
    {
        get
        {
            return bucketCells != null && bucketCells.Length > 0;
        }
    }
    public Transform DynamicSandPilesBonesRoot { set { dynamicSandPilesBonesRoot = value; } }
    private Mode simMode;

    private bool isLoadedAssetNetBehaviour;
    private bool _isLocalPlayer;
    /// <summary>
    /// Only test scenes initialize themselves here, finding a terrain if none is assigned. Other
    /// scenes rely on InitBucket or InitializedByService.
    /// </summary>
    private void Start()
    {
        isTestScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("test_scene");

        if (isTestScene)
        {
            if (!terrain)
            {
                terrain = FindAnyObjectByType<AGXUnity.Model.DeformableTerrain>();
                if (terrain)
                {
                    print("BucketManager.Start: Terrain found: " + terrain);
                }
                else
                {
                    print("BucketManager.Start: Terrain not found");
                }
            }
            BucketManagerInitalize();
        }
    }

    //This method injects the configuration
    [Inject]
    private void Resolve(IConfiguration configuration)
    {
        // float.Parse throws on a null or non-numeric value. This weight later divides
        // maxLoadWeight to give the particle limit.
        particleWeight = float.Parse(configuration.GetValue("Configuration_ParticleWeight"));
    }

    /// <summary>
    /// Settings are stored before initialization and the load is applied after it, because
    /// initialization zeroes the content.
    /// </summary>
    public void InitializedByService(AGXUnity.Model.DeformableTerrain deformableTerrain, Mode simulatorMode, float loadpercent = 0f, bool _isLoadedAssetNetBehaviour = false, bool isLocalPlayer = false)
    {
        simMode = simulatorMode;

        terrain = deformableTerrain;
        isLoadedAssetNetBehaviour = _isLoadedAssetNetBehaviour;
        _isLocalPlayer = isLocalPlayer;
        print(this.gameObject.name + " Backet Manager Terrain asigned " + terrain);

        BucketManagerInitalize();
        SetPercentBucket(loadpercent);

    }

    /// <summary>
    /// Same as the overload above, but particleWeight is first read from the given configuration.
    /// </summary>
    public void InitializedByService(AGXUnity.Model.DeformableTerrain deformableTerrain, Mode simulatorMode, IConfiguration configuration, float loadpercent = 0f, bool _isLoadedAssetNetBehaviour = false, bool isLocalPlayer = false)
    {
        simMode = simulatorMode;
        particleWeight = float.Parse(configuration.GetValue("Configuration_ParticleWeight"));

        terrain = deformableTerrain;
        isLoadedAssetNetBehaviour = _isLoadedAssetNetBehaviour;
        _isLocalPlayer = isLocalPlayer;
        print(this.gameObject.name + " Backet Manager Terrain asigned " + terrain);

        BucketManagerInitalize();
        SetPercentBucket(loadpercent);

    }
    /// <summary>
    /// Keeps whatever terrain is already assigned.
    /// </summary>
    public void InitializedByService(Mode simulatorMode, IConfiguration configuration, float loadpercent = 0f, bool _isLoadedAssetNetBehaviour = false, bool isLocalPlayer = false)
    {
        simMode = simulatorMode;
        particleWeight = float.Parse(configuration.GetValue("Configuration_ParticleWeight"));
        isLoadedAssetNetBehaviour = _isLoadedAssetNetBehaviour;
        _isLocalPlayer = isLocalPlayer;
        BucketManagerInitalize();
        SetPercentBucket(loadpercent);
    }
    /// <summary>
    /// Leaves simMode as it is. When no terrain is assigned, it takes any DeformableTerrain found
    /// in the scene.
    /// </summary>
    public void InitBucket()
    {
        if (!terrain)
        {
            terrain = FindAnyObjectByType<AGXUnity.Model.DeformableTerrain>();

            if (terrain)
            {
                print("BucketManager.InitBucketFromEntity: Terrain found: " + terrain);
            }
            else
            {
                print("BucketManager.InitBucketFromEntity: Terrain not found");
            }
        }

        BucketManagerInitalize();
    }

    private void BucketManagerInitalize()
    {
        // The grid is fixed at 3 by 3, and cells are indexed row by row: index = row * 3 + column.
        numOfCellsWidht = 3;
        numOfCellsDepth = 3;
        bucketCells = new BucketCell[numOfCellsWidht * numOfCellsDepth];
        // Truncating division: a maxLoadWeight of 1000 with particleWeight 3 gives 333 particles.
        maxParticlesAllowed = (int)(dumperLoadParameters.maxLoadWeight / particleWeight);

        if (bucketRB)
        {
            emptyBucketWeight = bucketRB.MassProperties.Mass.Value;
        }

        // Hands this manager to the bucket area whose simulation LateUpdate reads contacts from.
        bucketAreasManager.bucketArea.Initialize(this);

        currentTime = 0f;

        bucketHalfWidth = bucketWidth * 0.5f;

        var totalCells = bucketCells.Length;
        // Rounded up so the cells together can hold the limit: 1000 over 9 cells gives 112 each,
        // 1008 in total.
        int cellCapacity = (int)Mathf.Ceil((float)maxParticlesAllowed / totalCells);
        // Particles per second at full tilt; 1000 over 10 seconds gives 100.
        emptyingCoeficient = maxParticlesAllowed / timeMaxToDownload;
        for (int i = 0; i < totalCells; i++)
        {

            bucketCells[i] = new BucketCell();
            bucketCells[i].Initialize(this, cellCapacity, i);
        }

        // Links must exist before any particle arrives, since RequestAddParticle scans them.
        SetConnectedCells();

        // Without a bone root, the cells keep null bones and skip positioning.
        if (dynamicSandPilesBonesRoot != null)
        {
            SetBonesReferences();
        }

        // Runs before initialized is set, so the UpdateLoad inside it returns early; the load
        // values refresh on the next frame.
        ResetContent();

        print("Bucketmanager initiallized");
        initialized = true;
    }

    /// <summary>
    /// Each cell is linked to every grid cell it touches, diagonals included: corners get 3
    /// neighbours, edge middles 5 and the centre 8. The order of each list decides which neighbour
    /// is tried first when sharing.
    /// </summary>
    private void SetConnectedCells()
    {
        //cell 1 connected cells
        bucketCells[0].connectedCells = new BucketCell[3];
        bucketCells[0].connectedCells[0] = bucketCells[1];
        bucketCells[0].connectedCells[1] = bucketCells[3];
        bucketCells[0].connectedCells[2] = bucketCells[4];
        //cell 2 connected cells
        bucketCells[1].connectedCells = new BucketCell[5];
        bucketCells[1].connectedCells[0] = bucketCells[0];
        bucketCells[1].connectedCells[1] = bucketCells[2];
        bucketCells[1].connectedCells[2] = bucketCells[3];
        bucketCells[1].connectedCells[3] = bucketCells[4];
        bucketCells[1].connectedCells[4] = bucketCells[5];
        //cell 3 connected cells
        bucketCells[2].connectedCells = new BucketCell[3];
        bucketCells[2].connectedCells[0] = bucketCells[1];
        bucketCells[2].connectedCells[1] = bucketCells[4];
        bucketCells[2].connectedCells[2] = bucketCells[5];
        //cell 4 connected cells
        bucketCells[3].connectedCells = new BucketCell[5];
        bucketCells[3].connectedCells[0] = bucketCells[0];
        bucketCells[3].connectedCells[1] = bucketCells[1];
        bucketCells[3].connectedCells[2] = bucketCells[4];
        bucketCells[3].connectedCells[3] = bucketCells[6];
        bucketCells[3].connectedCells[4] = bucketCells[7];
        //cell 5 connected cells
        bucketCells[4].connectedCells = new BucketCell[8];
        bucketCells[4].connectedCells[0] = bucketCells[0];
        bucketCells[4].connectedCells[1] = bucketCells[1];
        bucketCells[4].connectedCells[2] = bucketCells[2];
        bucketCells[4].connectedCells[3] = bucketCells[3];
        bucketCells[4].connectedCells[4] = bucketCells[5];
        bucketCells[4].connectedCells[5] = bucketCells[6];
        bucketCells[4].connectedCells[6] = bucketCells[7];
        bucketCells[4].connectedCells[7] = bucketCells[8];
        //cell 6 connected cells
        bucketCells[5].connectedCells = new BucketCell[5];
        bucketCells[5].connectedCells[0] = bucketCells[1];
        bucketCells[5].connectedCells[1] = bucketCells[2];
        bucketCells[5].connectedCells[2] = bucketCells[4];
        bucketCells[5].connectedCells[3] = bucketCells[7];
        bucketCells[5].connectedCells[4] = bucketCells[8];
        //cell 7 connected cells
        bucketCells[6].connectedCells = new BucketCell[3];
        bucketCells[6].connectedCells[0] = bucketCells[3];
        bucketCells[6].connectedCells[1] = bucketCells[4];
        bucketCells[6].connectedCells[2] = bucketCells[7];
        //cell 8 connected cells
        bucketCells[7].connectedCells = new BucketCell[5];
        bucketCells[7].connectedCells[0] = bucketCells[3];
        bucketCells[7].connectedCells[1] = bucketCells[4];
        bucketCells[7].connectedCells[2] = bucketCells[5];
        bucketCells[7].connectedCells[3] = bucketCells[6];
        bucketCells[7].connectedCells[4] = bucketCells[8];
        //cell 9 connected cells
        bucketCells[8].connectedCells = new BucketCell[3];
        bucketCells[8].connectedCells[0] = bucketCells[4];
        bucketCells[8].connectedCells[1] = bucketCells[5];
        bucketCells[8].connectedCells[2] = bucketCells[7];
    }

    /// <summary>
    /// Expects the root's first nine children each to have a child, which is the bone for the cell
    /// of the same index. A missing child makes GetChild throw.
    /// </summary>
    private void SetBonesReferences()
    {
        bucketCells[0].boneReference = dynamicSandPilesBonesRoot.GetChild(0).GetChild(0);
        bucketCells[1].boneReference = dynamicSandPilesBonesRoot.GetChild(1).GetChild(0);
        bucketCells[2].boneReference = dynamicSandPilesBonesRoot.GetChild(2).GetChild(0);
        bucketCells[3].boneReference = dynamicSandPilesBonesRoot.GetChild(3).GetChild(0);
        bucketCells[4].boneReference = dynamicSandPilesBonesRoot.GetChild(4).GetChild(0);
        bucketCells[5].boneReference = dynamicSandPilesBonesRoot.GetChild(5).GetChild(0);
        bucketCells[6].boneReference = dynamicSandPilesBonesRoot.GetChild(6).GetChild(0);
        bucketCells[7].boneReference = dynamicSandPilesBonesRoot.GetChild(7).GetChild(0);
        bucketCells[8].boneReference = dynamicSandPilesBonesRoot.GetChild(8).GetChild(0);
    }

    // Update is called once per frame
    private void Update()
    {

        UpdateSuspension();

        // Emptying changes the count first, the force check then reconciles it with the cells, and
        // weight and load use the final value.
        UpdateEmptying();

        CheckForceEmptying();

        UpdateBucketWeight();

        UpdateLoad();
    }

    private void LateUpdate()
    {
        UpdateCheckParticlesCollion();
    }

    private void AddParticleToBucketCell(int cellX, int cellY)
    {
        // Callers must keep both coordinates in 0..2. (2,1) maps to 5, while (3,0) would land on
        // 3, the first cell of the next row, and anything past 8 throws.
        int index = cellY * numOfCellsDepth + cellX;
        bucketCells[index].RequestAddParticle();
    }

    public void UpdateBucketCell(int cellId, float cellFill)
    {
        // Sets a cell's fill directly on the 125-based scale; the manager total is not changed.
        bucketCells[cellId].UpdateFillingPercent(cellFill);
    }


    private void UpdateCheckParticlesCollion()
    {
        // Every particle–geometry contact in the space is forwarded to the bucket area,
        // unfiltered.
        agxCollide.Space space = bucketAreasManager.bucketArea.GetSimulation().getSpace();
        var particleGeometryContactVector = space.getParticleGeometryContacts();

        foreach (agx.ParticleGeometryContactPtr particleGeometryContactPrt in particleGeometryContactVector)
        {
            bucketAreasManager.bucketArea.CheckParticlesCollisions(space, particleGeometryContactPrt);
        }
    }

    /// <summary>
    /// Works before initialization: cells are skipped while the array is null, and UpdateLoad
    /// returns early.
    /// </summary>
    public void ResetContent()
    {
        particlesContained = 0;
        _percentBucket = 0f;
        if (bucketCells != null)
        {
            foreach (var bCell in bucketCells)
            {
                bCell.ResetBucketArea();
            }
        }
        UpdateLoad();
    }

    public void SetPercentBucket(float percent)
    {
        // Zero clears everything instead of reaching the division below.
        if (percent == 0f)
        {
            ResetContent();
            return;
        }

        // UpdateLoad overwrites this with the normalized load when it runs, so an input of 1 reads
        // back as 0.8.
        _percentBucket = percent;
        // An input of 1 maps to 4/5 of the limit. With 1000 allowed, 1.25 / 1 = 1.25 and 1000 /
        // 1.25 gives 800 particles; 0.5 gives 400.
        float percentUsingOptimalLoad = 1.25f / percent;
        SetParticlesContained((int)(maxParticlesAllowed / percentUsingOptimalLoad));
    }

    /// <summary>
    /// Presets on the same scale as SetPercentBucket: with 1000 allowed they give 200, 400, 600 and
    /// 800 particles.
    /// </summary>
    [ContextMenu("Set 25% Bucket")]
    public void Set25PercentBucket()
    {
        SetParticlesContained(maxParticlesAllowed / 5);
    }

    [ContextMenu("Set 50% Bucket")]
    public void Set50PercentBucket()
    {
        SetParticlesContained(2 * (maxParticlesAllowed) / 5);
    }

    [ContextMenu("Set 75% Bucket")]
    public void Set75PercentBucket()
    {
        SetParticlesContained(3 * (maxParticlesAllowed) / 5);
    }

    [ContextMenu("Set 100% Bucket")]
    public void Set100PercentBucket()
    {
        SetParticlesContained(4 * (maxParticlesAllowed) / 5);
    }

    public void HideSandMound()
    {
        for (int i = 0; i < sandMounds.Length; i++)
        {
            sandMounds[i].SetActive(false);
        }


    }

    private void SetSandMound(int idx)
    {
        // Only the mound at idx stays active; an idx outside the array hides them all.
        for (int i = 0; i < sandMounds.Length; i++)
        {
            sandMounds[i].SetActive(i == idx);
        }

    }

    private void UpdateSandMounts()
    {
        if (this.simMode == Mode.Instructor && !_isLocalPlayer) return;


        if (LoadPercent == 0)
        {

            HideSandMound();
        }
        else if (LoadPercent <= 5)
        {
            SetSandMound(0);
        }
        else if (LoadPercent <= 12)
        {
            SetSandMound(1);
        }
        else if (LoadPercent <= 19)
        {
            SetSandMound(2);
        }
        else if (LoadPercent <= 33)
        {
            SetSandMound(3);
        }
        else if (LoadPercent <= 45)
        {
            SetSandMound(4);
        }
        else if (LoadPercent <= 55)
        {
            SetSandMound(5);
        }
        else if (LoadPercent <= 70)
        {
            SetSandMound(6);
        }
        else if (LoadPercent <= 80)
        {
            SetSandMound(7);
        }
        else if (LoadPercent <= 88)
        {
            SetSandMound(8);
        }
        else if (LoadPercent <= 94)
        {
            SetSandMound(9);
        }
        else if (LoadPercent <= 100)
        {
            SetSandMound(10);
        }
        else if (LoadPercent <= 110)
        {
            SetSandMound(11);
        }
        else
        {
            SetSandMound(12);
        }

    }

    private void SetParticlesContained(int particles)
    {
        particlesContained = particles;
        // Integer split: 800 over 9 cells gives 88 each. So 792 sit in the cells and the remaining
        // 8 exist only in the total until CheckForceEmptying zeroes it.
        int ratio = particles / bucketCells.Length;

        foreach (var bucketCell in bucketCells)
        {
            bucketCell.SetParticleContained(ratio);
        }
        UpdateLoad();
    }

    private void UpdateBucketWeight()
    {
        if (!initialized) return;
        // Recomputed from the count each frame. For example, 800 particles of weight 2 give 1600,
        // added to the empty body mass.
        currentLoad = particlesContained * particleWeight;
        if (bucketRB)
        {
            bucketRB.MassProperties.Mass.Value = emptyBucketWeight + currentLoad;
        }
    }

    public bool IsEmpty()
    {
        return particlesContained == 0;
    }

    public bool IsFull()
    {
        return particlesContained >= maxParticlesAllowed;
    }

    private void UpdateLoad()
    {
        if (!initialized)
            return;

        // In Replay mode the load values stay as they are unless this is a loaded network asset.
        if (!isLoadedAssetNetBehaviour && simMode == Mode.Replay)
            return;

        if (IsFull())
        {
            LoadValueNormalized = 1f;
        }
        else if (IsEmpty())
        {
            LoadValueNormalized = 0f;
        }
        else
        {
            LoadValueNormalized = (float)particlesContained / maxParticlesAllowed;
        }

        // Capped at 100, since the normalized value stops at 1.
        LoadPercent = LoadValueNormalized * 100f;

        // _percentBucket ends up on the 0 to 1 scale here, not on the scale passed to
        // SetPercentBucket.
        _percentBucket = LoadValueNormalized;
    }

    private void UpdateEmptying()
    {
        // Without a generator, no particles leave the bucket by tilting.
        if (bucketAreasManager.emptyingParticlesGenerator == null)
        {
            return;
        }

        bool haveDumper = dumper != null;
        bool haveSimpleDumper = simpleDumper != null;

        if (!IsEmpty())
        {
            // The dumper's angle is checked first. The simple dumper's angle only counts when the
            // dumper is missing or its angle is at or below the threshold.
            if ((haveDumper && dumper.GetNormalizedBucketAngle() > intervalToCheckEmptying) ||
                haveSimpleDumper && simpleDumper.GetNormalizedBucketAngle() > intervalToCheckEmptying)
            {
                currentTime += Time.deltaTime;
                // currentTime is not cleared when the tilt drops, so time gathered earlier carries
                // into the next tilt.
                if (currentTime >= intervalToCheckEmptying)
                {
                    currentTime = 0f;
                    // When both controllers exist, the dumper's angle is used.
                    var percentVar = haveDumper ? dumper.GetNormalizedBucketAngle() : haveSimpleDumper ? simpleDumper.GetNormalizedBucketAngle() : 0;
                    // At 100 particles per second, a 0.1 second step and angle 0.25 give 2.5. The
                    // float comparison in the loop then runs 3 times (i = 0, 1, 2).
                    var particlesToEmpty = (emptyingCoeficient * intervalToCheckEmptying * percentVar);
                    for (int i = 0; i < particlesToEmpty; i++)
                    {
                        if (!IsEmpty())
                        {
                            bucketAreasManager.emptyingParticlesGenerator.GenerateParticleAt();
                            // Removes from the lowest-index non-empty cell, which in turn calls
                            // DiscountParticle to lower the total.
                            ParticleLeftTheBucket();
                        }
                        else
                        {
                            bucketAreasManager.emptyingParticlesGenerator.StopParticlesGenaration();
                        }
                    }
                }
            }
            else
            {
                bucketAreasManager.emptyingParticlesGenerator.StopParticlesGenaration();
            }
        }
        else
        {
            bucketAreasManager.emptyingParticlesGenerator.StopParticlesGenaration();
        }
    }

    private void CheckForceEmptying()
    {
        if (bucketCells != null)
        {
            // Brings the total to zero when the cells have drained but the total has not, as with
            // a remainder from SetParticlesContained.
            if (Array.TrueForAll(bucketCells, bc => bc.particlesContained == 0))
            {
                particlesContained = 0;
            }
        }
        if (bucketParticlesDetector)
        {
            // The detector is told the count every frame, not only when it changes.
            bucketParticlesDetector.CallOnMassVariation(particlesContained);
        }
        UpdateLoad();
    }

    public void AddParticle(int cellX, int cellY)
    {
        // At the limit the particle is ignored and nothing is counted.
        if (!IsFull())
        {
            particlesContained += 1;
            if (bucketParticlesDetector)
            {
                bucketParticlesDetector.CallOnMassVariation(particlesContained);
            }
            // If this cell and every other cell are full, DistributeParticlesFromManager gives up
            // and no cell count rises, though the total already has.
            AddParticleToBucketCell(cellX, cellY);
        }
    }

    /// <summary>
    /// Called by BucketCell.RemoveParticle after the cell has already lowered its own count.
    /// </summary>
    public void DiscountParticle()
    {
        if (!IsEmpty())
        {
            particlesContained -= 1;

            if (bucketCells != null)
            {
                if (Array.TrueForAll(bucketCells, bc => bc.particlesContained == 0))
                {
                    particlesContained = 0;
                }
            }

            if (bucketParticlesDetector)
            {
                bucketParticlesDetector.CallOnMassVariation(particlesContained);
            }

            UpdateLoad();
        }
    }
    /// <summary>
    /// Ring cursor for DistributeParticlesFromManager.
    /// </summary>
    private int areaToDistributeId;


    /// <summary>
    /// Walks the cells after index in a ring; from 7 it tries 8, 0, 1 … 6. The particle goes to the
    /// first cell that is not full. Reaching index again means all others are full, and no cell
    /// receives it. A non-full cell's RequestAddParticle never calls back here, so the cursor is
    /// not overwritten mid-walk.
    /// </summary>
    public void DistributeParticlesFromManager(int index)
    {

        bool haveBeenDistritubted = false;
        areaToDistributeId = index;

        do
        {
            increaseIndex();
            if (areaToDistributeId == index)
            {
                //can´t distribute
                break;
            }
            else
            {
                if (!bucketCells[areaToDistributeId].isFull)
                {
                    bucketCells[areaToDistributeId].RequestAddParticle();
                    haveBeenDistritubted = true;
                }
            }

        } while (!haveBeenDistritubted);
    }

    private void increaseIndex()
    {
        // Wraps from 8 back to 0.
        areaToDistributeId++;

        if (areaToDistributeId >= bucketCells.Length)
        {
            areaToDistributeId = 0;
        }
    }

    public void ParticleLeftTheBucket()
    {
        // Cells drain in index order, so cell 0 empties before cell 1 is touched. Nothing happens
        // when all cells are empty.
        for (int i = 0; i < bucketCells.Length; i++)
        {
            if (!bucketCells[i].IsEmpty())
            {
                bucketCells[i].RemoveParticle();
                return;
            }
        }
    }

    private void UpdateSuspension()
    {
        var hasDumper = dumper != null;
    }

    #region Public Methods

    public float GetCurrentLoad()
    {
        return currentLoad;
    }

    public float GetMaxLoad()
    {
        return MaxLoad;
    }

    //Return in kilograms
    public float GetOptimalLoad()
    {
        return OptimalLoad;
    }

    //Return in tons
    public float GetOptimalLoadInTons()
    {
        return GetOptimalLoad() / 1000f;
    }

    public float GetOptimalLoadPercent()
    {
        // Can exceed 100: a load of 1600 against an optimal 2000 gives 80, and 2400 gives 120.
        return currentLoad / OptimalLoad * 100f;
    }

    public int GetCurrentNumOfParticles()
    {
        return particlesContained;
    }

    public int GetMaxPatricles()
    {
        return maxParticlesAllowed;
    }
    #endregion

    public void SetNearestSandMound(float percent)
    {
    }

    public float GetPercentBucket()
    {
        // Returns the normalized load from 0 to 1 once UpdateLoad has run. If UpdateLoad returned
        // early, it returns the value last passed to SetPercentBucket.
        return _percentBucket;
    }

    public void SetLoadPercentage(float percentage, int currShovelID)
    {
        // The shovel id is not used.
        SetPercentBucket(percentage);
    }

    public int GetParamID()
    {
        return 0;
    }
}
#pragma warning restore 0414
