/*
 * Replays a camera pivot by moving the pivot's first child to each recorded world position and
 * rotation. InitPlayer takes that child, removes components from the object and its children
 * through ReplayUtils, and then adds a ReplayCameraDescriptor to the child. There is no default
 * data; the base LoadData reads one transform per frame.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayCameraPivotPlayer : ReplayBasePlayer<ReplayTransformData>
    {
        [Inject]
        private ISceneReplayService replayService;

        private ReplayTransformData current;
        private ReplayTransformData next;
        private Vector3 positionLerp;
        private Vector3 rotationLerp;
        private GameObject child;

        public override void InitPlayer()
        {
            // Child 0 is also the transform that ReplayCameraPivotRecorder writes.
            child = transform.GetChild(0).gameObject;
            RemovePhysics();
            // Added after RemovePhysics has run, so the removal pass does not touch it.
            child.AddComponent<ReplayCameraDescriptor>();
        }

        /// <summary>
        /// Handles joints in children first, then rigidbodies, then every component on this object,
        /// then every component in children including inactive ones. The lists returned from these
        /// batches are collected and passed through DestroyComponents once more. Joints come before
        /// rigidbodies because in Unity a joint depends on a Rigidbody.
        /// </summary>
        private void RemovePhysics()
        {
            List<Component> componentsToDestroy = new List<Component>();

            componentsToDestroy.AddRange(
                ReplayUtils.DestroyComponents(GetComponentsInChildren<ConfigurableJoint>().ToList<Component>()));

            componentsToDestroy.AddRange(
                ReplayUtils.DestroyComponents(GetComponentsInChildren<Rigidbody>().ToList<Component>()));

            componentsToDestroy.AddRange(
                ReplayUtils.DestroyComponents(
                    GetComponents<Component>().ToList()));

            componentsToDestroy.AddRange(
                ReplayUtils.DestroyComponents(GetComponentsInChildren<Component>(true).ToList()));
            ReplayUtils.DestroyComponents(componentsToDestroy);
        }

        public override void LoadDefaultData(BinaryReader reader)
        {

        }

        public override void Play(int index)
        {
            var transformData = RecordData.Get(index);
            // World-space values, matching what the recorder reads from the same child.
            child.transform.position = transformData.Position;
            child.transform.eulerAngles = transformData.Rotation;
        }
    }
}
