/*
 * Prepares a networked bucket prop on peers that don't own it, once, on the first frame after the
 * base class reports it as authorized. On such a peer InitAsset wires the bucket manager and
 * particle detector to the scene's deformable terrain and disables the local rigid body. The
 * owning peer leaves its setup unchanged.
 */
using AGXUnity;
using AGXUnity.Model;
using TellaDor.SimulatorModes;
using UnityEngine;

public class LoadedAssetNetBehaviour : NetAuthorityBehaviour
{
  public LayerMask destinyLayer = 1;
  private LayerMask oldLayer;
  private bool initialized;
  private int layerIndex;

  private void Update()
  {
    if (initialized)
      return;

    if(!authorized)
      return;

    // Set before the authority check, so the owner also stops here after the first authorized
    // frame.
    initialized = true;

    if (hasAuthority)
      return;
    
    InitAsset();
  }

  private void InitAsset()
  {
    BucketManager bucketManager = gameObject.GetComponentInChildren<BucketManager>();
    AGXParticlesDetector particlesDetector = gameObject.GetComponentInChildren<AGXParticlesDetector>();
    DeformableTerrain terrain = FindObjectOfType<DeformableTerrain>();
    
    // set bucket manager logic
    if (ObjectUtil.IsNotNull(bucketManager))
    {
      bucketManager.InitializedByService(terrain, Mode.Instructor, 0f, true, false);
    }
    
    // set particle detector logic
    particlesDetector?.SetDeformableTerrain(terrain);
    
    // disable rigidbody
    RigidBody rigidBody = gameObject.GetComponent<RigidBody>();
    if (ObjectUtil.IsNotNull(rigidBody))
    {
      rigidBody.enabled = false;
    }
  }

  protected override void AddBehaviourToGameObject()
  {
  }

  /// <summary>
  /// Only objects tagged AGXBucketProp through a MultiTag component get this behaviour.
  /// </summary>
  protected override bool ShouldAddBehaviour()
  {
    return ObjectUtil.IsNotNull(GetComponent<MultiTag>()) && 
           GetComponent<MultiTag>().Tags.Contains(Tags.AGXBucketProp);
  }

  protected override void DefaultConfiguration()
  {
    sendRate = 0;
  }

#region NETWORK_MODIFIY
# pragma warning disable 0618
# pragma warning restore 0618
#endregion
}
