/*
 * Drives a dozer blade's dust, ambient and stones particle effects. The base class decides when to
 * play or stop them and calls these overrides. Digging state comes from the blade controller or
 * from telemetry. Smoke and ambient effects are started and stopped directly. The stones effect
 * has its shape raised with the loaded mass. When stopped, it stops emitting and LateUpdate
 * shrinks the surviving particles until none remain. The shape module, its starting position and
 * the stones system are cached in InitVariables, which must run before the shape is adjusted.
 */
using TellaDor.Services.Telemetry;
using UnityEngine;
using VehicleDynamics.AGX;

public class DozerBladeParticlesFXManager : DozerParticlesFXManager
{
	[SerializeField]
	private BladeParticlesFXDescriptor descriptor;

	[SerializeField]
	private DozerBladeController dozerBladeController;

	private float maxScaleX;

	private ParticleSystem.ShapeModule stonesShape;

	private Vector3 stonesShapePosition;

	private	Transform descriptorTransform;

	private float _posY;

	public float shrinkSpeed = 0.1f;

	private ParticleSystem.Particle[] particles;

	private bool shrinking;

	private ParticleSystem psStones;

	protected override void InitVariables()
	{
		// ShapeModule is a handle to the particle system, so later assignments to
		// stonesShape.position change the live system.
		stonesShape = descriptor.stones.shape;
		stonesShapePosition = stonesShape.position;
		// maxScaleX is taken from the shape's starting scale.
		maxScaleX = stonesShape.scale.x;
		descriptorTransform = descriptor.transform;
		psStones = descriptor.stones;
	}

	protected override bool GetIsDigging()
	{
		return dozerBladeController.IsBladeDigging;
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

	protected override void PlayParticlesPI()
	{
		AdjustStonesParticlesShape();
		if (descriptor.stones && !descriptor.stones.isPlaying)
		{
			descriptor.stones.Play();
			// Starting play cancels any shrinking left over from a previous stop.
			shrinking = false;
		}
	}

	protected override void StopParticlesPI()
	{
		if (psStones && descriptor.stones.isPlaying)
		{
			// StopEmitting leaves existing particles alive, so LateUpdate can shrink them instead
			// of having them vanish.
			psStones.Stop(withChildren: true, ParticleSystemStopBehavior.StopEmitting);
			shrinking = true;
		}
	}

	protected override void AdjustStonesParticlesShape()
	{
		// If telemetry has no loaded mass, _posY keeps its previous value.
		if (_telemetryService.TryGetValue(TelemetryId.MassLoaded, out float massLoaded))
		{
			massLoaded = Mathf.Clamp(massLoaded,0,1000f);
			// Maps mass linearly from minPositionY to maxPositionY. Example with maxPositionY 1,
			// minPositionY -0.26 and a divisor of 1000: a mass of 500 gives 1.26 / 1000 * 500 -
			// 0.26 = 0.37.
			_posY = (descriptor.maxPositionY - descriptor.minPositionY) / descriptor.maxMassLoadedToBladeTop * massLoaded + descriptor.minPositionY;
		}
		Vector3 leftCornerPosition = descriptor.leftCornerTransform.position;
		Vector3 leftGroundLevelPosition = descriptor.groundLevelReference.position;
		Vector3 rightCornerPosition = descriptor.rightCornerTransform.position;
        Vector3 rightGroundLevelPosition = descriptor.groundLevelReference.position;
		float absTilt = Mathf.Abs(descriptorTransform.right.y);
        // Below 0.5 the depth scales with height. Above it, z rises linearly from -0.22 at 0.5 to
        // 0 at maxPositionY. For example, _posY 0.75 with maxPositionY 1 gives -0.11.
        if (_posY < 0.5f)
        {
            stonesShapePosition.z = _posY * descriptor.stonesZOffset;
        }
        else
        {
            stonesShapePosition.z = ((_posY - 0.5f) / (descriptor.maxPositionY - 0.5f)) * 0.22f + (-0.22f);
        }
        // Only y and z follow the load, and x keeps the shape's starting value.
        stonesShape.position = new Vector3(stonesShapePosition.x, _posY, stonesShapePosition.z);
	}

	protected override void SetIsDiggingFromTelemetry()
	{
		_isDigging = GetIsDiggingFromTelemetry(TelemetryId.IsBladeDigging);
	}

	private void LateUpdate()
	{
		if (shrinking && psStones != null)
		{
			int particleCount = psStones.particleCount;
			// The buffer only grows, so it is reused across frames once it is large enough.
			if (particles == null || particles.Length < particleCount)
			{
				particles = new ParticleSystem.Particle[particleCount];
			}
			psStones.GetParticles(particles);
			for (int i = 0; i < particleCount; i++)
			{
				// Each particle's size drops by shrinkSpeed per second and is floored at zero.
				particles[i].startSize = Mathf.Max(0f, particles[i].startSize - shrinkSpeed * Time.deltaTime);
			}
			psStones.SetParticles(particles, particleCount);
			// Shrinking ends only after the system reports no particles left.
			if (particleCount == 0)
			{
				shrinking = false;
			}
		}
	}
}
