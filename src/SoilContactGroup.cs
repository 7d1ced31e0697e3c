/*
 * Adds a collision group to a deformable terrain's soil particles during initialization. The group
 * id is the 32-bit FNV-1a hash of CollisionGroupTag. This lets particle contacts be filtered by
 * the same tag.
 */
using agx;
using AGXUnity;
using AGXUnity.Model;
using AGXUnity.Utils;
using UnityEngine;

[RequireComponent(typeof(DeformableTerrain))]
public class SoilContactGroup : ScriptComponent
{
    public string CollisionGroupTag;

    protected override bool Initialize()
    {
        // With a null tag, initialization still succeeds but no group is added.
        if (CollisionGroupTag != null) {
            var deformableTerrain = gameObject.GetInitializedComponent<DeformableTerrain>();
            // The tag is hashed, so other code must use the same string to refer to this group.
            var collisionGroup = Extensions.To32BitFnv1aHash(CollisionGroupTag);
            deformableTerrain.GetSoilSimulationInterface().addCollisionGroup(collisionGroup);
        }

        return true;
    }

}
