/*
 * Vehicle descriptor that holds the root bone of the sand planes.
 */
using UnityEngine;

public class BonesSandPlaneDescriptor : BaseVehicleDescriptor
{
    public Transform SandPlanesRootBone;
}
