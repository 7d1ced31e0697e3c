/*
 * Holds the inspector-set references and tuning values for a blade's dust and stones particle
 * effects. The particle systems, corner and ground transforms, and height and scale limits are
 * read by DozerBladeParticlesFXManager.
 */
using UnityEngine;
public class BladeParticlesFXDescriptor : BaseVehicleDescriptor
{
	public ParticleSystem stones;
	public ParticleSystem stonesSmoke;
	public ParticleSystem ambiental;
	public Transform groundLevelReference;
	public Transform leftCornerTransform;
	public Transform rightCornerTransform;
	/// <summary>
	/// Upper bound of the stones shape height, reached when the loaded mass equals
	/// maxMassLoadedToBladeTop.
	/// </summary>
	public float maxPositionY;
	public float maxShapeY;
	public float stonesZOffset;
	public float minOffsetX = 1.5f;
	public float maxOffsetX = 4f;
	public float minScaleX = 0.1f;
	public float tiltHeightFactor = 1f;
	public float minRelativeHeight = -0.7f;
	public float maxRelativeHeight = -1f;
	public float minPositionY = -0.26f;
	public float scaleReductionFactor = 2.25f;
	public float offsetFactor = 1f;
	public float minTilt = 0.05f;
	public float maxScaleXMod = 2f;
	public float heightMod = 1f;
	public float maxScaleReduction = 2f;
	public float minScaleReduction = 0.8f;
	public float maxCornerHeightDifference = 1.48f;
	public float minShapeY = -0.26f;
	public float reversePositionZ = -0.6f;
	public float reverseScaleY = 0.15f;
	/// <summary>
	/// Divisor in the manager's mass-to-height mapping; mass itself is clamped to 1000 there,
	/// independently of this value.
	/// </summary>
	public float maxMassLoadedToBladeTop = 1000f;
}
