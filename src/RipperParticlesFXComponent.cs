/*
 * Plays the ripper's stones, smoke and ambient particles while the ripper is in tagged terrain
 * contact, the automatic gearbox is in D and speed exceeds 0.1 km/h, and stops them otherwise.
 * InjectDependencies supplies the gearbox and Init caches the stones shape; OnUpdate does nothing
 * until Init has run. Before each play, the stones emitter is moved up or down to follow the
 * ripper's height above a reference object.
 */
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.Sensor;

public class RipperParticlesFXComponent : BaseVehicleComponent
{
    [SerializeField] private AGXCollisionWithTerrain collisionWithTerrain;
    [SerializeField] private SensorControllerComponent sensorControllerComponent;
    [SerializeField] private RipperParticlesFXDescriptor descriptor;
    [SerializeField] private float relativeHeight;

    private bool IsPlayingParticles = false;

    private ParticleSystem.ShapeModule stonesShape;
    private Vector3 stonesShapePosition;
    private Transform descriptorTransform;

    private float forwardPositionZ;

    private IGearbox gearBox;
    private bool init = false;

    public override void InjectDependencies(IContainer container)
    {
        gearBox = container.GetVehicleComponent<IGearbox>();
    }

    public override void Init()
    {
        stonesShape = descriptor.stones.shape;
        stonesShapePosition = stonesShape.position;
        descriptorTransform = descriptor.transform;
        forwardPositionZ = stonesShapePosition.z;
        init = true;
    }

    public override void OnUpdate()
    {
        if (!init)
        {
            return;
        }

        // Contact counts only when the terrain collision list holds the Ripper tag and also
        // reports contact.
        bool isInContact = collisionWithTerrain.ListHasTag("Ripper") && collisionWithTerrain.inContact;
        bool isInDriveGear = gearBox.GetAutomaticMode() == GearboxAutomaticGear.D;

        IsPlayingParticles = isInContact && isInDriveGear && sensorControllerComponent.SpeedInKmPerHour > 0.1f;

        if (IsPlayingParticles)
        {
            PlayParticles();
            return;
        }

        StopParticles();
    }

    private void PlayParticles()
    {
        AdjustStonesParticlesShape();
        // Each system is started only when it is not already emitting, so calling this every
        // update does not restart it.
        if (descriptor.stones
            && !descriptor.stones.isEmitting)
        {
            descriptor.stones.Play();
        }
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

    private void AdjustStonesParticlesShape()
    {
        // This writes to the serialized field, so the latest height shows in the inspector.
        relativeHeight = descriptorTransform.position.y - descriptor.referenceObject.position.y;
        // InverseLerp clamps, so with a range of 0 to 1, a height of 1.5 gives 1 and thus
        // maxShapePositionY.
        float adjustedRelativeHeight = Mathf.InverseLerp(descriptor.minRelativeHeight, descriptor.maxRelativeHeight, relativeHeight);
        float shapePositionY = Mathf.Lerp(descriptor.minShapePositionY, descriptor.maxShapePositionY, adjustedRelativeHeight);
        // X and z come from the shape's authored position; only y is driven.
        stonesShape.position = new Vector3(stonesShapePosition.x, 
                shapePositionY, stonesShapePosition.z);
    }

    private void StopParticles()
    {
        if (descriptor.stones
            && descriptor.stones.isEmitting)
        {
            descriptor.stones.Stop();
        }
        if (descriptor.stonesSmoke
            && descriptor.stonesSmoke.isEmitting)
        {
            descriptor.stonesSmoke.Stop();
        }
        if (descriptor.ambiental
            && descriptor.ambiental.isEmitting)
        {
            descriptor.ambiental.Stop();
        }
    }
}
