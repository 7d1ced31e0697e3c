/*
 * Inspector data for ripper effects: three particle systems, a reference transform, and the bounds
 * that map height to shape Y.
 */
using UnityEngine;

public class RipperParticlesFXDescriptor : BaseVehicleDescriptor
{
    public ParticleSystem stones;
    public ParticleSystem stonesSmoke;
    public ParticleSystem ambiental;
    public Transform referenceObject;

    public float maxShapePositionY;
    public float minRelativeHeight = -0.7f;
    public float maxRelativeHeight = -1f;
    public float minShapePositionY = -0.26f;
}
