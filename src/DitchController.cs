/*
 * Measures how much solid terrain lies inside a box around a ditch and how much of it has been
 * removed since setup. InitializeDitch must run first. It sizes an AGX box to the object's
 * BoxCollider, caches the native geometry and terrain, and records the starting mass and volume.
 * CalculateCurrentValues repeats the same sum over the grid cells the box overlaps, and the
 * getters compare that result with the stored start values. Pressing P also refreshes the current
 * values.
 */
using AGXUnity;
using agx;
using agxTerrain;
using AGXUnity.Collide;
using AGXUnity.Model;
using UnityEngine;

public class DitchController : ScriptComponent, IDitch
{
    agxTerrain.Terrain terrain;
    agxCollide.Geometry geometry;
    [SerializeField]
    Shape shape;
    TerrainGridControl gridControl;
    MeshRenderer mr;

    public double initialSubmergedMass { get; set; }
    public double initialSubmergedVolume { get; set; }
    public double currentSubmergedMass { get; set; }
    public double currentSubmergedVolume { get; set; }

    string _id;
    public string ID => _id;

    public void InitializeDitch(DeformableTerrain deformableTerrain)
    {
        _id = gameObject.name;
        Debug.Log("InitializeDitch " + _id);

        mr = GetComponent<MeshRenderer>();
        BoxCollider box = GetComponent<BoxCollider>();
        AGXUnity.Collide.Box prueba = shape.GetComponentInChildren<Box>();
        // Collider size times world scale gives the box's real extent. For example, size (2,1,4)
        // with lossy scale (1,2,1) gives (2,2,4), so the half extents become (1,1,2) and the box
        // is raised by 1 so its bottom sits at the shape's origin.
        Vector3 escalado = Vector3.Scale(box.size, box.transform.lossyScale);
        prueba.HalfExtents = escalado * 0.5f;
        prueba.transform.localPosition = new Vector3(0, prueba.HalfExtents.y, 0);
        shape.enabled = true;
        // The shape is enabled before GetInitialized so that the native geometry exists. Every
        // later calculation uses geometry and terrain, so calling the other methods before this
        // one hits null fields.
        geometry = shape.GetInitialized<Box>().NativeGeometry;
        terrain = deformableTerrain.GetInitialized<DeformableTerrain>().Native;

        Debug.Log($"Shape Position {geometry.getPosition().x},{geometry.getPosition().y},{geometry.getPosition().z} y local {geometry.getLocalPosition().x},{geometry.getLocalPosition().y}, {geometry.getLocalPosition().z}");
        Vec3iVector elementosCelda = new Vec3iVector();
        terrain.getIntersectingActiveGridElements(geometry, elementosCelda, agxTerrain.Terrain.MassType.SOLID);
        Vec3iVector intersectingGridElements = new Vec3iVector();
        terrain.getIntersectingGridElements(geometry, intersectingGridElements);
        double voxelVolume = terrain.getVoxelVolume();
        TerrainGridControl gridControl = terrain.getTerrainGridControl();
        double masa = 0;
        double volume = 0;
        
        foreach (Vec3i vec in elementosCelda)
        {
            // Each active solid cell adds the voxel volume scaled by occupancy over compaction,
            // plus a mass taken from its occupancy.
            double elementVolume = voxelVolume * (gridControl.getOccupancy(vec) / gridControl.getCompaction(vec));
            double elementMass = gridControl.convertOccupancyToMassKg(gridControl.getOccupancy(vec));
            volume += elementVolume;
            masa += elementMass;
        }
        this.initialSubmergedMass = masa;
        this.initialSubmergedVolume = volume;
    }

    public void ChangeVisibility(bool visibility)
    {
        mr.enabled = visibility;
    }

    public void CalculateCurrentValues()
    {
        Vec3iVector elementosCelda = new Vec3iVector();
        terrain.getIntersectingActiveGridElements(geometry, elementosCelda, agxTerrain.Terrain.MassType.SOLID);
        Vec3iVector intersectingGridElements = new Vec3iVector();
        terrain.getIntersectingGridElements(geometry, intersectingGridElements);
        double voxelVolume = terrain.getVoxelVolume();
        TerrainGridControl gridControl = terrain.getTerrainGridControl();
        double masa = 0;
        double volume = 0;

        foreach (Vec3i vec in elementosCelda)
        {
            double elementVolume = voxelVolume * (gridControl.getOccupancy(vec) / gridControl.getCompaction(vec));
            double elementMass = gridControl.convertOccupancyToMassKg(gridControl.getOccupancy(vec));
            volume += elementVolume;
            masa += elementMass;
        }
        currentSubmergedMass = masa;
        currentSubmergedVolume = volume;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            CalculateCurrentValues();
        }
    }

    public double GetMovedMass()
    {
        CalculateCurrentValues();
        // Removed mass is the start value minus the current value, floored at zero and rounded to
        // three decimals. For example, 12.3456 down to 10 gives 2.346, and a gain in mass gives 0.
        return System.Math.Round(initialSubmergedMass - currentSubmergedMass >= 0 ? initialSubmergedMass - currentSubmergedMass : 0, 3);
    }

    public double GetMovedVolume()
    {
        CalculateCurrentValues();
        return System.Math.Round(initialSubmergedVolume - currentSubmergedVolume >= 0 ? initialSubmergedVolume - currentSubmergedVolume : 0, 3);
    }

    public double GetUncoveredPercentaje()
    {
        CalculateCurrentValues();
        // Gives the percentage of the starting mass no longer present, so 200 down to 150 gives
        // 100 - 75 = 25. There is no floor here, so more mass than at the start gives a negative
        // value, and a starting mass of zero gives infinity or NaN.
        return (100 - ((currentSubmergedMass * 100) / initialSubmergedMass));
    }
}
