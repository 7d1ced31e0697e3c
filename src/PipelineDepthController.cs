/*
 * Measures how much solid terrain mass and volume lies inside a set of box shapes, and how much
 * has been removed since a baseline. InitializeDitch scales the cylinder and boxes by the
 * transform, stores the native terrain and sums a baseline over the solid grid cells each box
 * intersects. CalculateCurrentValues repeats the same sum later, and the getters compare the two.
 * Nothing is measured until InitializeDitch has run, because the current-value pass returns early
 * and uses the terrain handle stored there.
 */
using System;
using UnityEngine;
using AGXUnity;
using AGXUnity.Rendering;
using AGXUnity.Collide;
using AGXUnity.Model;

using agx;
using agxCollide;
using agxTerrain;
using agxUtil;

public class PipelineDepthController : ScriptComponent, IDitch
{
    agxTerrain.Terrain terrain;
    agxCollide.Geometry geometry;
    [SerializeField] private AGXUnity.Collide.Shape shape;
    TerrainGridControl gridControl;
    [SerializeField] private AGXUnity.Collide.Cylinder cylinder;
    public AGXUnity.RigidBody rb;
    public double initialSubmergedMass { get; set; }
    public double initialSubmergedVolume { get; set; }
    public double currentSubmergedMass { get; set; }
    public double currentSubmergedVolume { get; set; }

    [SerializeField]
    AGXUnity.Collide.Shape[] shapes;
    private double cylinderMass;
    private double cylinderVolume;

    private bool _init;

    public string ID => _id;
    private string _id;

    public void InitializeDitch(DeformableTerrain deformableTerrain)
    {
        _id = this.gameObject.name;
        this.rb.enabled = true;
        Debug.Log("InitializePipeline " + _id);
        // Height is twice the z scale, so a z scale of 3 gives a height of 6. The radius is
        // multiplied by the x scale, so 0.5 at an x scale of 2 becomes 1.
        cylinder.Height = this.transform.localScale.z * 2;
        cylinder.Radius = cylinder.Radius * this.transform.localScale.x;
        foreach (var shape in shapes)
        {
            AGXUnity.Collide.Box box = shape.GetComponentInChildren<AGXUnity.Collide.Box>();
            box.HalfExtents = new Vector3(box.HalfExtents.x * this.transform.localScale.x, box.HalfExtents.y * this.transform.localScale.y, this.transform.localScale.z);
            this.geometry = shape.GetInitialized<AGXUnity.Collide.Box>().NativeGeometry;
            this.terrain = deformableTerrain.GetInitialized<DeformableTerrain>().Native;
            var activeElements = new Vec3iVector();
            this.terrain.getIntersectingActiveGridElements(geometry, activeElements, agxTerrain.Terrain.MassType.SOLID);
            var elements = new Vec3iVector();
            this.terrain.getIntersectingGridElements(geometry, elements);
            var voxelVolume = this.terrain.getVoxelVolume();
            var gridControl = this.terrain.getTerrainGridControl();
            double gainedMass = 0;
            double gainedVolume = 0;
            foreach (var gridPos in activeElements)
            {
                // Cell volume is the voxel volume times occupancy over compaction: a 0.001 voxel
                // at occupancy 0.8 and compaction 1.25 counts as 0.00064.
                var volume = voxelVolume * (gridControl.getOccupancy(gridPos) / gridControl.getCompaction(gridPos));
                var mass = gridControl.convertOccupancyToMassKg(gridControl.getOccupancy(gridPos));
                gainedVolume += volume;
                gainedMass += mass;
            }
            // Per-box sums are added to the totals rather than replacing them. The baseline
            // therefore covers every box in shapes, and each further call adds to it.
            this.initialSubmergedMass += gainedMass;
            this.initialSubmergedVolume += gainedVolume;
        }
        _init = true;
    }

    public void CalculateCurrentValues()
    {
        if (!_init)
        {
            return;
        }
        // Current totals are zeroed first so that each pass is a fresh sum over all boxes, unlike
        // the baseline.
        currentSubmergedMass = 0;
        currentSubmergedVolume = 0;
        foreach (var shape in shapes)
        {
            this.geometry = shape.GetInitialized<AGXUnity.Collide.Box>().NativeGeometry;
            var activeElements = new Vec3iVector();
            terrain.getIntersectingActiveGridElements(geometry, activeElements, agxTerrain.Terrain.MassType.SOLID);
            var elements = new Vec3iVector();
            terrain.getIntersectingGridElements(geometry, elements);

            var voxelVolume = terrain.getVoxelVolume();
            var gridControl = terrain.getTerrainGridControl();
            double gainedMass = 0;
            double gainedVolume = 0;
            foreach (var gridPos in activeElements)
            {
                var volume = voxelVolume * (gridControl.getOccupancy(gridPos) / gridControl.getCompaction(gridPos));
                var mass = gridControl.convertOccupancyToMassKg(gridControl.getOccupancy(gridPos));
                gainedVolume += volume;
                gainedMass += mass;
            }
            this.currentSubmergedMass += gainedMass;
            this.currentSubmergedVolume += gainedVolume;
        }
    }

    public double GetUncoveredPercentaje()
    {
        CalculateCurrentValues();
        var currentMass = this.currentSubmergedMass;
        var initialMass = this.initialSubmergedMass;
        // Gives the remaining mass as a percentage of the baseline, rounded to two decimals, so
        // 125 of 500 gives 25. A zero baseline makes the double division yield NaN or infinity
        // instead of throwing.
        var percentaje = currentMass * 100 / initialMass;
        return Math.Round(percentaje, 2);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            print(GetUncoveredPercentaje());
        }
    }

    public void ChangeVisibility(bool visibility)
    {
    }

    public double GetMovedMass()
    {
        CalculateCurrentValues();
        // A negative difference, where more mass is inside than at the baseline, is clamped to
        // zero. 500 minus 480.1234 rounds to 19.877.
        return Math.Round((this.initialSubmergedMass - this.currentSubmergedMass) >= 0 ?
            this.initialSubmergedMass - this.currentSubmergedMass : 0, 3);
    }

    public double GetMovedVolume()
    {
        CalculateCurrentValues();
        return Math.Round((this.initialSubmergedVolume - this.currentSubmergedVolume) >= 0 ?
           this.initialSubmergedVolume - this.currentSubmergedVolume : 0, 3);
    }
}
