using UnityEngine;

/// <summary>The bones of the sand planes that show a bucket's load.</summary>
public class BonesSandPlaneDescriptor : BaseVehicleDescriptor
{
    public Transform SandPlanesRootBone;
}
