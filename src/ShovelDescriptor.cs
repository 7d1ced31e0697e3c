/*
 * Groups the per-shovel references and settings used on a vehicle, such as detector, load
 * parameters, mounds and emptying generator. The descriptor exposes them as an array of parameter
 * sets.
 */
using System;
using agx;
using AGXUnity.Model;
using UnityEngine;

[Serializable]
public class ShovelParameters
{
    /// <summary>
    /// The Range attribute gives an inspector slider from 1 to 10 on an int field.
    /// </summary>
    [Range(1f, 10f)]
    public int ID;
    public AGXParticlesDetector detector;
    public ShovelLoadParameters shovelLoadParameters;
    public GameObject[] sandMounds;
    public EmptyingParticleGenerator emptying;
    public GameObject SandAmountGO;
    public DeformableTerrainShovel deformableTerrainShovel;
    public bool isDownloadingLoad;
}

[DisallowMultipleComponent]
public class ShovelDescriptor : BaseVehicleDescriptor
{
    public ShovelParameters[] shovels;
}
