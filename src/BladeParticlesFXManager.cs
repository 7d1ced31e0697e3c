/*
 * Controls the blade's digging particle effects. Digging state comes from the grader controller or
 * from telemetry; the SIM methods start and stop the smoke and ambient systems, and the PI methods
 * start and stop the stones system. InitVariables must run before the PI methods, because it
 * caches the stones shape module with its authored position and x scale.
 * AdjustStonesParticlesShape runs on every PlayParticlesPI call and rewrites that shape from the
 * cached values, so the stones emitter follows the blade's height and tilt.
 */
using UnityEngine;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;

public class BladeParticlesFXManager : DozerParticlesFXManager
{
    [SerializeField] private BladeParticlesFXDescriptor descriptor;
    [SerializeField] private GraderController graderController;

    private float maxScaleX;
    private float forwardScaleY;
    private float forwardPositionZ;
    /// <summary>
    /// ShapeModule is a handle onto the particle system's shape settings, so setting its position
    /// or scale changes the live emitter.
    /// </summary>
    private ParticleSystem.ShapeModule stonesShape;
    private Vector3 stonesShapePosition;
    private Transform descriptorTransform;

    protected override void InitVariables()
    {
        stonesShape = descriptor.stones.shape;
        stonesShapePosition = stonesShape.position;
        maxScaleX = stonesShape.scale.x;
        descriptorTransform = descriptor.transform;
        forwardPositionZ = stonesShape.position.z;
        forwardScaleY = stonesShape.scale.y;
    }

    #region ABTRACT CLASS

    protected override bool GetIsDigging()
    {
        return graderController.IsBladeDigging;
    }

    protected override void PlayParticlesSIM()
    {
        // Play is called only when the system is not already emitting, so calling it again each
        // frame does not restart it.
        if (descriptor.stonesSmoke
            && !descriptor.stonesSmoke.isEmitting)
        {
            descriptor.stonesSmoke.Play();
        }

        if (descriptor.ambiental
            && !descriptor.ambiental.isEmitting)
        {
            descriptor.ambiental.Play();
        }
    }

    protected override void StopParticlesSIM()
    {
        if (descriptor.stonesSmoke
            && descriptor.stonesSmoke.isEmitting)
        {
            descriptor.stonesSmoke.Stop();
        }

        if(descriptor.ambiental
            && descriptor.ambiental.isEmitting)
        {
            descriptor.ambiental.Stop();
        }
    }

    protected override void PlayParticlesPI()
    {
        AdjustStonesParticlesShape();
        if (descriptor.stones
            && !descriptor.stones.isEmitting)
        {
            descriptor.stones.Play();
        }
    }

    protected override void StopParticlesPI()
    {
        if (descriptor.stones
            && descriptor.stones.isEmitting)
        {
            descriptor.stones.Stop();
        }
    }
    protected override void AdjustStonesParticlesShape()
    {
        /*DETECT THE HEIGHT RELATIVE TO THE GROUND*/
        float relativeHeight = descriptorTransform.position.y - descriptor.groundLevelReference.position.y;
        // InverseLerp clamps to 0..1; with a range of 0 to 2, a relative height of 0.5 gives 0.25.
        float adjustedRelativeHeight = Mathf.InverseLerp(descriptor.minRelativeHeight, descriptor.maxRelativeHeight, relativeHeight);
        // Lerp clamps its t, so with heightMod 2 any normalized height of 0.5 or more gives
        // maxPositionY.
        float shapePositionY = Mathf.Lerp(descriptor.minPositionY, descriptor.maxPositionY,
            adjustedRelativeHeight * descriptor.heightMod);

        /*DETECT IF OBJECT TILTED*/
        bool isLeftHigher = descriptor.leftCornerTransform.position.y < descriptor.groundLevelReference.position.y;
        bool isRightHigher = descriptor.rightCornerTransform.position.y < descriptor.groundLevelReference.position.y;
        float tilt = descriptorTransform.right.y;
        float absTilt = Mathf.Abs(tilt);
        
        float shapeScaleX = 0;
        float shapePositionX = 0;
        // && binds tighter than ||, so the default shape is used when both corners are below
        // ground or when the tilt is under minTilt.
        if (isLeftHigher && isRightHigher || absTilt < descriptor.minTilt)
        {
            /*DEFAULT TILT*/
            shapeScaleX = maxScaleX;
            shapePositionX = stonesShapePosition.x;
        }
        else
        {
            float tiltSign = Mathf.Sign(tilt);
            float leftDifference = descriptor.groundLevelReference.position.y - descriptor.leftCornerTransform.position.y;
            float rightDifference = descriptor.groundLevelReference.position.y - descriptor.rightCornerTransform.position.y;
            // The deeper of the two corners drives both scale and offset; for example, left 0.2
            // and right 0.5 below ground gives 0.5.
            float greaterDifference = (rightDifference > leftDifference) ? rightDifference : leftDifference;

            shapeScaleX = Mathf.Lerp(descriptor.minScaleX, maxScaleX/descriptor.maxScaleXMod, 
                greaterDifference * descriptor.scaleReductionFactor);

            // The offset moves from maxOffsetX toward minOffsetX as depth grows, mirrored to the
            // side given by the sign of the tilt.
            shapePositionX = Mathf.Lerp(descriptor.maxOffsetX * tiltSign,
                descriptor.minOffsetX * tiltSign, 
                greaterDifference * descriptor.offsetFactor);

            //Tilt height
            float tiltHeight = absTilt * descriptor.tiltHeightFactor;
            shapePositionY += tiltHeight;
        }

        // Only x and y position and x scale are driven here; z position keeps its cached value,
        // and y and z scale keep their current values.
        stonesShape.position = new Vector3(shapePositionX, shapePositionY,
            stonesShapePosition.z);
        stonesShape.scale = new Vector3(shapeScaleX,
            stonesShape.scale.y, stonesShape.scale.z);
    }

    protected override void SetIsDiggingFromTelemetry()
    {
        _isDigging = GetIsDiggingFromTelemetry(TellaDor.Services.Telemetry.TelemetryId.IsBladeDigging);
    }

    #endregion
}
