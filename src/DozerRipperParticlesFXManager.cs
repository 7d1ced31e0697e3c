/*
 * Toggles ripper effects. In simulation mode, smoke and ambient particles follow the ripper
 * controller's digging flag. In telemetry mode, the stones particles follow the IsRipperDigging
 * value and their emitter height moves with the ripper.
 */
using TellaDor.Services.Telemetry;
using UnityEngine;
using VehicleDynamics.AGX;

public class DozerRipperParticlesFXManager : DozerParticlesFXManager
{
    [SerializeField] 
    private RipperParticlesFXDescriptor descriptor;

    [SerializeField] 
    private RipperController ripperController;
    
    private ParticleSystem.ShapeModule stonesShape;
    private Vector3 stonesShapePosition;
    private Transform descriptorTransform;

    protected override void InitVariables()
    {
        // Unity's shape module writes through to its particle system, so later position changes on
        // this copy take effect, and the cached start position keeps X and Z fixed. These fields
        // are set only through InitializeByServicePI, and AdjustStonesParticlesShape relies on
        // them.
        stonesShape = descriptor.stones.shape;
        stonesShapePosition = stonesShape.position;
        descriptorTransform = descriptor.transform;
    }
    
    protected override bool GetIsDigging()
    {
        return ripperController.IsRipperDigging;
    }
    
    protected override void PlayParticlesSIM()
    {
        if (descriptor.stonesSmoke && !descriptor.stonesSmoke.isEmitting)
        {
            descriptor.stonesSmoke.Play();

        }
        
        if (descriptor.ambiental && !descriptor.ambiental.isEmitting)
        {
            descriptor.ambiental.Play();

        }
    }
    
    protected override void PlayParticlesPI()
    {
        AdjustStonesParticlesShape();
        
        if (descriptor.stones && !descriptor.stones.isPlaying)
        {
            descriptor.stones.Play();

        }
    }

    protected override void StopParticlesSIM()
    {
        if (descriptor.stonesSmoke && descriptor.stonesSmoke.isEmitting)
        {
            descriptor.stonesSmoke.Stop();
        }
        
        if (descriptor.ambiental && descriptor.ambiental.isEmitting)
        {
            descriptor.ambiental.Stop();
        }
    }
    
    protected override void StopParticlesPI()
    {
        if (descriptor.stones && descriptor.stones.isPlaying)
        {
            descriptor.stones.Stop();
        }
    }
    
    protected override void AdjustStonesParticlesShape()
    {
        // The descriptor's height above the reference object is mapped into 0..1 and then to a
        // shape Y. For example, with bounds -0.7 and -1, a difference of -0.85 gives 0.5, so Y
        // lands halfway between the two shape limits. Heights outside the bounds clamp Y to a
        // limit.
        var heightDif = descriptorTransform.position.y - descriptor.referenceObject.position.y;
        var lerpValue = Mathf.InverseLerp(descriptor.minRelativeHeight, descriptor.maxRelativeHeight, heightDif);
        var lerpShapePosition = Mathf.Lerp(descriptor.minShapePositionY, descriptor.maxShapePositionY, lerpValue);
        
        stonesShape.position = new Vector3(stonesShapePosition.x, lerpShapePosition, stonesShapePosition.z);
    }
    
    protected override void SetIsDiggingFromTelemetry()
    {
        _isDigging = GetIsDiggingFromTelemetry(TelemetryId.IsRipperDigging);
    }
}
