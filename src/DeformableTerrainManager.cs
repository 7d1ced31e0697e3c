/*
 * Tracks the deformable terrains in the scene, reports their height changes and syncs heights
 * between copies of the same terrain. Initialize runs first. It records each terrain under its
 * descriptor's id, takes a snapshot of its starting heights and hooks the vehicle-ready callback
 * that collects the vehicle colliders. Subscribers then get per-step lists of changed vertices
 * through a post-step simulation hook. Those lists can be packed into 12-byte records and gzipped,
 * and on the receiving side they are unpacked and written into a Unity heightmap. Reset methods
 * restore the heights, but the deformable resets are refused while the vehicle's colliders are
 * above the terrain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using agx;
using agxTerrain;
using AGXUnity;
using AGXUnity.Model;
using AGXUnity.Rendering;
using Zenject;
using TellaDor.Configuration;
using TellaDor.Services;
using TellaDor.SimulatorModes;
using VehicleDynamics;

using Vec2i = agx.Vec2i;
using Terrain = UnityEngine.Terrain;


public class DeformableTerrainManager : MonoBehaviour
{
    #region SERVICES

    [Inject] private TellaDor.Configuration.IConfiguration _configuration;
    [Inject] private readonly IVehicleService vehicleService;
    [Inject] private readonly IGUIService guiService;
    [Inject] private readonly ILocalizationService localizationService;
    [Inject] private readonly ISimulatorModes simModes;
    [Inject] private readonly IDeformableTerrainsOperationsService deformableTerrainService;

    #endregion

    // Threshold to determine if modification has occured and an event must be invoked
    private const int modifiedVerticesThreshold = 30;

    /// <summary>
    /// Added to each collider corner to lift the raycast origin in IsVehicleOverDeformableTerrain.
    /// </summary>
    private readonly int resetRaycastHeight;
    private readonly float resetRaycastMaxDistance = 10.0f;
    private LayerMask terrainMask;

    public event Action<int, List<TerrainVertex>> OnTerrainModified;
    public event Action<int> OnTerrainModificationsStopped;
    public event Action<int> OnTerrainReset;

    /// <summary>
    /// Filled by OnVehicleReady and read by the vehicle-over-terrain checks.
    /// </summary>
    private List<BoxCollider> uvColliders; // UV box colliders

    public Dictionary<int, DeformableTerrain> DeformableTerrains { get; set; } = new Dictionary<int, DeformableTerrain>();
    /// <summary>
    /// Snapshot taken in Initialize and keyed by terrain id. ResetTerrainHeights and
    /// ModifiedVerticesSinceConnection compare against or restore from it.
    /// </summary>
    public Dictionary<int, float[,]> InitialHeights { get; set; } = new Dictionary<int, float[,]>();
    public Dictionary<int, Terrain> Terrains { get; set; } = new Dictionary<int, Terrain>();
    /// <summary>
    /// Per-terrain flag used by OnSimulationPost so that OnTerrainModificationsStopped fires once
    /// per burst of changes instead of on every quiet step.
    /// </summary>
    private Dictionary<int, bool> modifyingTerrain = new Dictionary<int, bool>();
    /// <summary>
    /// Next id handed to mound terrains. It starts at the number of descriptors found.
    /// </summary>
    private int tmMoundTerrainID;
    private float _particleSize;

    /// <summary>
    /// Intializes all the deformable terrains that are in the Game.
    /// </summary>
    public void Initialize()
    {
        DeformableTerrainDescriptor[] descriptors = FindObjectsOfType<DeformableTerrainDescriptor>(true);
        // Mound ids are handed out from the descriptor count upward, so with 5 descriptors the
        // first mound gets id 5.
        tmMoundTerrainID = descriptors.Length;

        foreach (DeformableTerrainDescriptor descriptor in descriptors)
        {
            // A descriptor without a Unity Terrain is skipped completely and gets no entry in any
            // dictionary.
            if (!descriptor.TryGetComponent(out Terrain terrain))
                continue;

            // PrepareMound must run before the Add calls below because it replaces the negative
            // id. Dictionary.Add throws if two descriptors end up with the same id.
            if (descriptor.TerrainId < 0)
            {
                PrepareMound(descriptor);
            }

            Terrains.Add(descriptor.TerrainId, terrain);

            TerrainData terrainData = terrain.terrainData;

            // Store terrain initial height
            float[,] heights = terrainData.GetHeights(0, 0, terrainData.heightmapResolution, terrainData.heightmapResolution);
            InitialHeights.Add(descriptor.TerrainId, heights);

            // Only descriptors that also carry a DeformableTerrain are put in DeformableTerrains.
            // Those are the only ones polled each step and the only ones the deformable resets can
            // reach.
            if (descriptor.TryGetComponent(out DeformableTerrain deformableTerrain))
            {
                // Store deformable terrain
                DeformableTerrains.Add(descriptor.TerrainId, deformableTerrain);
            }

            modifyingTerrain[descriptor.TerrainId] = false;
        }

        vehicleService.SubscribeVehicleReady(OnVehicleReady);

        terrainMask = LayerMask.GetMask(new string[] { "P_Ground", "P_GroundTerrain" });
        // Commas are turned into dots before an invariant-culture parse, so a configured value of
        // "0,5" gives 0.5.
        _particleSize = float.Parse(_configuration.GetValue("Configuration_ParticleSize").Replace(',', '.'), CultureInfo.InvariantCulture);
    }

    private void OnVehicleReady()
    {
        if (vehicleService.MainVehicle != null)
        {
            // Only box colliders on the P_UserVehicle layer are kept. If MainVehicle is null, the
            // list is left as it was.
            uvColliders = vehicleService.MainVehicle.Model3D.GetComponentsInChildren<BoxCollider>()
                .Where(boxCollider => boxCollider.gameObject.layer == LayerMask.NameToLayer("P_UserVehicle"))
                .ToList();
        }
    }

    /// <summary>
    /// Return the modified vertices for a terrain from the connection
    /// </summary>
    public List<TerrainVertex> ModifiedVerticesSinceConnection(int terrainId)
    {
        // Current and initial arrays are compared cell by cell with exact float equality, so any
        // change, however small, is reported. The vertex x is the first array index. Rows are
        // scanned in parallel, so the order of the result varies from call to call.
        float[,] currentHeights = GetTerrainHeights(terrainId);
        float[,] initialHeights = InitialHeights[terrainId];

        ConcurrentBag<TerrainVertex> modifiedVerticesBag = new ConcurrentBag<TerrainVertex>();

        Parallel.For(0, currentHeights.GetLength(0), (x) =>
        {
            for (int y = 0; y < currentHeights.GetLength(1); y++)
            {
                if (currentHeights[x, y] != initialHeights[x, y])
                {
                    modifiedVerticesBag.Add(new TerrainVertex(x, y, currentHeights[x, y]));
                }
            }
        });

        return modifiedVerticesBag.ToList<TerrainVertex>();
    }

    public float[,] GetTerrainHeights(int terrainId)
    {
        TerrainData terrainData = Terrains[terrainId].terrainData;

        return terrainData.GetHeights(0, 0, terrainData.heightmapResolution, terrainData.heightmapResolution);
    }

    public void SetTerrainHeights(int terrainId, List<TerrainVertex> modifiedVertices)
    {
        TerrainData terrainData = Terrains[terrainId].terrainData;
        int heightMapResolution = terrainData.heightmapResolution;

        // The whole heightmap is read, patched in memory and written back with a single SetHeights
        // call.
        float[,] terrainHeights = terrainData.GetHeights(0, 0, heightMapResolution, heightMapResolution);

        Parallel.ForEach(modifiedVertices, (modifiedVertex) =>
        {
            // Out-of-range coordinates are dropped silently. The writes run in parallel, so if the
            // same coordinate appears twice, which height is kept is not fixed.
            if (modifiedVertex.x < 0 || modifiedVertex.x >= terrainHeights.GetLength(0) ||
                modifiedVertex.y < 0 || modifiedVertex.y >= terrainHeights.GetLength(1))
            {
                return;
            }

            float height = modifiedVertex.height;
            terrainHeights[modifiedVertex.x, modifiedVertex.y] = height;
        });

        terrainData.SetHeights(0, 0, terrainHeights);
    }

    /// <summary>
    /// Resets the associated deformable Terrain to its initial height, unless the vehicle is over it.
    /// </summary>
    public void ResetDeformableTerrainHeights(int terrainId)
    {
        // Refused while any vehicle collider corner is over this terrain. In that case a localized
        // popup stays up for 3 seconds.
        if (!IsVehicleOverDeformableTerrain(terrainId))
        {
            DeformableTerrains[terrainId].ResetHeights();
            OnTerrainReset?.Invoke(terrainId);
        }
        else
        {
            guiService.ShowMessageInPopupForSeconds(localizationService.Get("Locution_2442"), localizationService.Get("Locution_2443"), 3.0f);
        }
    }

    /// <summary>
    /// Resets the height of all the deformable Terrains, unless the vehicle is over any of them.
    /// </summary>
    public void ResetAllDeformableTerrainHeights()
    {
        if (!IsVehicleOverAnyDeformableTerrain())
        {
            // Reset Terrains
            foreach (DeformableTerrain terrain in DeformableTerrains.Values)
            {
                terrain.ResetHeights();
                // The soil particle size scaling is applied again after each reset. Terrains
                // without a native instance are skipped for that step only.
                if (terrain.Native == null)
                {
                    continue;
                }

                terrain.GetProperties().setSoilParticleSizeScaling(_particleSize);
            }

            // An id of -1 tells reset subscribers that every deformable terrain was reset.
            OnTerrainReset?.Invoke(-1);
        }
        else
        {
            guiService.ShowMessageInPopupForSeconds(localizationService.Get("Locution_2444"), localizationService.Get("Locution_2445"), 3.0f);
        }
    }

    public void ResetTerrainHeights(int terrainId)
    {
        // Writes the snapshot straight into the Unity TerrainData. It does not go through
        // DeformableTerrain and raises no event.
        Terrains[terrainId].terrainData.SetHeights(0, 0, InitialHeights[terrainId]);
    }

    public void ResetAllTerrainHeights()
    {
        foreach (int terrainId in Terrains.Keys)
        {
            ResetTerrainHeights(terrainId);
        }
    }

    /// <summary>
    /// Subscribes to an Action you pass in that gets invoked each time the terrain is modified. Also return a list of modified vertices
    /// </summary>
    public void SubscribeToTerrainUpdates(Action<int, List<TerrainVertex>> modifiedVerticesHandler, Action<int> resetHandler)
    {
        // The post-step hook is added only when OnTerrainModified has no handlers yet, so it is
        // registered once however many subscribers join.
        if (OnTerrainModified == null)
            Simulation.Instance.StepCallbacks.SimulationPost += OnSimulationPost;
        OnTerrainModified += modifiedVerticesHandler;
        OnTerrainReset += resetHandler;
    }

    public void SubscribeToTerrainUpdates(Action<int, List<TerrainVertex>> modifiedVerticesHandler, Action<int> resetHandler, Action<int> modificationsStoppedHandler)
    {
        if (OnTerrainModified == null)
            Simulation.Instance.StepCallbacks.SimulationPost += OnSimulationPost;
        OnTerrainModified += modifiedVerticesHandler;
        OnTerrainModificationsStopped += modificationsStoppedHandler;
        OnTerrainReset += resetHandler;
    }

    /// <summary>
    /// Unsbuscribes from the terrain updates
    /// </summary>
    public void UnsubscribeFromTerrainUpdates(Action<int, List<TerrainVertex>> modifiedVerticesHandler, Action<int> resetHandler)
    {
        OnTerrainModified -= modifiedVerticesHandler;
        OnTerrainReset -= resetHandler;
        // The hook is removed only when the last modified-vertices handler is gone. The reset and
        // stopped handlers do not keep it alive.
        if (OnTerrainModified == null)
            Simulation.Instance.StepCallbacks.SimulationPost -= OnSimulationPost;
    }

    public void UnsubscribeFromTerrainUpdates(Action<int, List<TerrainVertex>> modifiedVerticesHandler, Action<int> resetHandler, Action<int> modificationsStoppedHandler)
    {
        OnTerrainModified -= modifiedVerticesHandler;
        OnTerrainModificationsStopped -= modificationsStoppedHandler;
        OnTerrainReset -= resetHandler;
        if (OnTerrainModified == null)
            Simulation.Instance.StepCallbacks.SimulationPost -= OnSimulationPost;
    }

    /// <summary>
    /// Runs after each simulation step for each deformable terrain. A non-empty change list raises
    /// OnTerrainModified and sets the flag. The first empty step after that raises
    /// OnTerrainModificationsStopped once and clears the flag.
    /// </summary>
    private void OnSimulationPost()
    {
        foreach (int terrainId in DeformableTerrains.Keys)
        {
            List<TerrainVertex> modifiedVertices = GetModifiedVertices(terrainId);

            if (modifiedVertices.Count > 0)
            {
                OnTerrainModified?.Invoke(terrainId, modifiedVertices);
                modifyingTerrain[terrainId] = true;
            }
            else if (modifyingTerrain[terrainId])
            {
                OnTerrainModificationsStopped?.Invoke(terrainId);
                modifyingTerrain[terrainId] = false;
            }
        }
    }

    /// <summary>
    /// Return the modified vertices of this Terrain in the last frame
    /// </summary>
    /// <returns>List of Terrain vertices modified in the last frame</returns>
    public List<TerrainVertex> GetModifiedVertices(int terrainId)
    {
        List<TerrainVertex> modifiedVertices = new List<TerrainVertex>();

        //Modified Vertices on the last frame
        ModifiedVerticesVector terrainModifiedVertices = DeformableTerrains[terrainId].Native.getModifiedVertices();

        // With 31 native changes the list is built. With 30, an empty list comes back.
        if (terrainModifiedVertices.Count > modifiedVerticesThreshold)
        {
            DeformableTerrain sourceTerrain = DeformableTerrains[terrainId];

            float scale = sourceTerrain.TerrainData.heightmapScale.y;

            ConcurrentBag<TerrainVertex> concurrentVertices = new ConcurrentBag<TerrainVertex>();
            Parallel.ForEach(terrainModifiedVertices, (index) =>
            {
                // Native heights are divided by heightmapScale.y to get TerrainData's normalized
                // units, so a native height of 6.0 with a scale of 30 gives 0.2.
                float height = ((float)sourceTerrain.Native.getHeight(index) / scale);
                concurrentVertices.Add(new TerrainVertex((int)index.x, (int)index.y, height));
            });

            modifiedVertices = concurrentVertices.ToList<TerrainVertex>();
        }

        return modifiedVertices;
    }

    /// <summary>
    /// Modifies the heights of the Terrain corresponding to the passed indexes with the passed heights
    /// </summary>
    public void SetModifiedVertices(int terrainId, byte[] modifiedVerticesCompressed)
    {
        // Counterpart of GetModifiedVertices for a receiving terrain. It takes a gzipped
        // 12-byte-record buffer and writes the heights into the Unity heightmap.
        Terrain terrain = Terrains[terrainId];

        int resolution = terrain.terrainData.heightmapResolution;
        int vertexSize = sizeof(int) * 2 + sizeof(float);
        // Decompression is capped at one record per heightmap cell. At resolution 513 that is 513
        // × 513 × 12 = 3,158,028 bytes, and more than that throws InvalidDataException.
        List<TerrainVertex> modifiedVertices = ConvertToVerticesList(DecompressByteArray(modifiedVerticesCompressed, (long)resolution * resolution * vertexSize));
        float[,] currentHeights = terrain.terrainData.GetHeights(0, 0, resolution, resolution);

        foreach (TerrainVertex modifiedVertex in modifiedVertices)
        {
            // Both incoming indices are mirrored. At resolution 513, vertex (0, 10) becomes x =
            // 512, y = 502 and is written to currentHeights[502, 512], because Unity height arrays
            // are indexed [row, column].
            int x = resolution - modifiedVertex.x - 1;
            int y = resolution - modifiedVertex.y - 1;

            if (x < 0 || x >= currentHeights.GetLength(1) || y < 0 || y >= currentHeights.GetLength(0))
            {
                continue;
            }

            currentHeights[y, x] = modifiedVertex.height;
        }

        terrain.terrainData.SetHeights(0, 0, currentHeights);
    }

    public static byte[] CompressModifiedVertices(List<TerrainVertex> modifiedVertices)
    {
        return CompressByteArray(ConvertToByteArray(modifiedVertices));
    }

    public static List<TerrainVertex> DecompressModifiedVertices(byte[] compressedData)
    {
        return ConvertToVerticesList(DecompressByteArray(compressedData));
    }

    #region GZIP

    /// <summary>
    /// Lays out each vertex as 12 bytes: x, y, then height, in the machine's byte order from
    /// BitConverter. Each vertex gets its own offset, so the parallel copies never overlap.
    /// </summary>
    public static byte[] ConvertToByteArray(List<TerrainVertex> modifiedVertices)
    {
        int intSize = sizeof(int);
        int floatSize = sizeof(float);

        int vertexSize = intSize * 2 + floatSize;

        int totalVertices = modifiedVertices.Count;

        byte[] byteArray = new byte[totalVertices * vertexSize];

        Parallel.For(0, modifiedVertices.Count, (i) =>
        {
            TerrainVertex vertex = modifiedVertices[i];
            int offset = i * vertexSize;

            Buffer.BlockCopy(BitConverter.GetBytes(vertex.x), 0, byteArray, offset, intSize);
            Buffer.BlockCopy(BitConverter.GetBytes(vertex.y), 0, byteArray, offset + intSize, intSize);
            Buffer.BlockCopy(BitConverter.GetBytes(vertex.height), 0, byteArray, offset + intSize * 2, floatSize);
        });

        return byteArray;
    }

    public static byte[] CompressByteArray(byte[] byteArray)
    {
        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionLevel.Optimal))
            {
                gzipStream.Write(byteArray, 0, byteArray.Length);
                // Closing the gzip stream writes its trailer before the buffer is read. ToArray
                // still works on the memory stream after it is closed.
                gzipStream.Close();
                return memoryStream.ToArray();
            }
        }
    }

    /// <summary>
    /// Has no size limit. The private overload below stops once the output would pass maxLength.
    /// </summary>
    public static byte[] DecompressByteArray(byte[] compressedData)
    {
        using (MemoryStream compressedStream = new MemoryStream(compressedData))
        {
            using (GZipStream decompressionStream = new GZipStream(compressedStream, CompressionMode.Decompress))
            {
                using (MemoryStream decompressedStream = new MemoryStream())
                {
                    decompressionStream.CopyTo(decompressedStream);
                    return decompressedStream.ToArray();
                }
            }
        }
    }

    private static byte[] DecompressByteArray(byte[] compressedData, long maxLength)
    {
        using (MemoryStream compressedStream = new MemoryStream(compressedData))
        {
            using (GZipStream decompressionStream = new GZipStream(compressedStream, CompressionMode.Decompress))
            {
                using (MemoryStream decompressedStream = new MemoryStream())
                {
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = decompressionStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // The check runs before each chunk of up to 81920 bytes is written, so the
                        // output never goes past maxLength.
                        if (decompressedStream.Length + read > maxLength)
                        {
                            throw new InvalidDataException("Decompressed terrain data exceeds the heightmap size.");
                        }
                        decompressedStream.Write(buffer, 0, read);
                    }
                    return decompressedStream.ToArray();
                }
            }
        }
    }

    public static List<TerrainVertex> ConvertToVerticesList(byte[] byteArray)
    {
        int intSize = sizeof(int);
        int floatSize = sizeof(float);

        int vertexSize = intSize * 2 + floatSize;

        // Integer division drops any trailing bytes short of a full 12-byte record. The output
        // order does not follow the input because the records are gathered into a bag in parallel.
        int totalVertices = byteArray.Length / vertexSize;

        ConcurrentBag<TerrainVertex> modifiedVertices = new ConcurrentBag<TerrainVertex>();
        Parallel.For(0, totalVertices, (i) =>
        {
            int x = BitConverter.ToInt32(byteArray, i * vertexSize);
            int y = BitConverter.ToInt32(byteArray, i * vertexSize + intSize);
            float height = BitConverter.ToSingle(byteArray, i * vertexSize + intSize * 2);

            modifiedVertices.Add(new TerrainVertex(x, y, height));
        });
        return modifiedVertices.ToList();
    }

    #endregion GZIP

    /// <summary>
    /// Detects if the vehicle is above the Terrain corresponding to the given id
    /// </summary>
    private bool IsVehicleOverDeformableTerrain(int terrainId)
    {
        // Compares ray hits against the TerrainCollider found on the DeformableTerrainDescriptor
        // in this terrain's children.
        TerrainCollider desiredCollider = DeformableTerrains[terrainId].GetComponentInChildren<DeformableTerrainDescriptor>().TerrainCollider;

        foreach (BoxCollider boxCollider in uvColliders)
        {
            // We raycast down from all 4 base corners to check if the vehicle is above the terrain
            Vector3[] corners = GetBoxColliderBaseCorners(boxCollider);

            foreach (Vector3 corner in corners)
            {
                Vector3 rayOrigin = corner + Vector3.up * resetRaycastHeight;
                Vector3 rayDirection = Vector3.down;
                float maxDistance = resetRaycastMaxDistance;

                // The ray starts resetRaycastHeight above the corner, travels down for up to 10
                // units and only tests ground layers. Only the nearest hit counts, so a closer
                // ground collider hides this terrain for that corner.
                if (Physics.Raycast(rayOrigin, rayDirection, out RaycastHit hit, maxDistance, terrainMask))
                {
                    if (hit.collider == desiredCollider)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Detects if the vehicle is above any Terrain 
    /// </summary>
    private bool IsVehicleOverAnyDeformableTerrain()
    {
        foreach (int terrainId in DeformableTerrains.Keys)
        {
            if (IsVehicleOverDeformableTerrain(terrainId))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the 4 corners from the base of the given BoxCollider
    /// </summary>
    private Vector3[] GetBoxColliderBaseCorners(BoxCollider collider)
    {
        // The corners lie at the collider's centre height, offset by ± half width and ± half
        // depth, then converted to world space.
        Vector3[] corners = new Vector3[4];

        Vector3 center = collider.center;
        Vector3 size = collider.size * 0.5f;

        corners[0] = collider.transform.TransformPoint(center + new Vector3(-size.x, 0, -size.z));
        corners[1] = collider.transform.TransformPoint(center + new Vector3(size.x, 0, -size.z));
        corners[2] = collider.transform.TransformPoint(center + new Vector3(-size.x, 0, size.z));
        corners[3] = collider.transform.TransformPoint(center + new Vector3(size.x, 0, size.z));

        return corners;
    }

    private void PrepareMound(DeformableTerrainDescriptor descriptor)
    {
        descriptor.TerrainId = tmMoundTerrainID++;

        if (simModes.IsReplayMode() || simModes.IsInstructorMode())
        {
            // In replay or instructor mode the mound gets its own copy of the shared small-mound
            // TerrainData, so height edits stay off the shared asset. It is then shown with
            // deformation, particle rendering and soil contacts turned off. In other modes only
            // the id changes.
            descriptor.GetComponent<Terrain>().terrainData = Instantiate(deformableTerrainService.SmallMoundTerrainData);
            descriptor.gameObject.SetActive(true);
            descriptor.TerrainCollider.gameObject.SetActive(true);

            // Disable the terrain, the particle renderer and the soil contacts
            descriptor.GetComponent<DeformableTerrain>().enabled = false;
            descriptor.GetComponent<DeformableTerrainParticleRenderer>().enabled = false;
            descriptor.GetComponent<SoilContactGroup>().enabled = false;
        }
    }
}
