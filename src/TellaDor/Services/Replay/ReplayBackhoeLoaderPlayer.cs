/*
 * Replays the recorded pose of a backhoe loader's moving parts. InitPlayer builds a fixed, ordered
 * list of transforms from the BackhoeLoaderDescriptor on the same object. LoadData reads a
 * transform count, then index-tagged frames that each hold that many transforms. Play copies a
 * frame's world positions and Euler angles onto the list slot by slot, so slot order must match
 * the order the frames were written in. Both InitPlayer and LoadData have to run before Play.
 */
using System.Collections.Generic;
using System.IO;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayBackhoeLoaderPlayer : ReplayBasePlayer<ReplayMultipleTransformData>
    {
        /// <summary>
        /// Transforms per frame, read as a short in LoadDefaultData. Play drives only this many
        /// slots, so list entries past it keep their last pose.
        /// </summary>
        private int _length;

        /// <summary>
        /// Ordered parts; slot i receives transform i of every frame. DoDestroy empties it and
        /// drops it.
        /// </summary>
        private List<Transform> _backhoeLoaderComponents =
            new List<Transform>();

        /// <summary>
        /// Appends 36 transforms: nine single axes, then each linkage's parts (four per bellcrank,
        /// three per cylinder). A second call appends another copy instead of replacing the first.
        /// </summary>
        public override void InitPlayer()
        {
            BackhoeLoaderDescriptor backhoeLoaderDescriptor =
                GetComponent<BackhoeLoaderDescriptor>();

            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorBoomAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorBucketAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorSideshiftAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorStickAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorSwingAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LeftStabilizerAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.RightStabilizerAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBoomAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBucketAxis);
            // The excavator bellcrank adds axis, front, bucketAxis, bucketLink, while the loader
            // bellcranks below add axis, bucketAxis, bucketLink, front. Recorded frames must
            // follow the same per-linkage order.
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorBellcrank.axis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorBellcrank.front);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorBellcrank.bucketAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorBellcrank.bucketLink);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorBucketCylinder.axis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorBucketCylinder.link);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorBucketCylinder.piston);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorStickCylinder.axis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorStickCylinder.link);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorStickCylinder.piston);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorSwingCylinder.axis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorSwingCylinder.link);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.ExcavatorSwingCylinder.piston);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBoomBellcrank.axis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBoomBellcrank.bucketAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBoomBellcrank.bucketLink);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBoomBellcrank.front);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBoomCylinder.axis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBoomCylinder.link);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBoomCylinder.piston);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBucketCylinder.axis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBucketCylinder.link);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderBucketCylinder.piston);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderShovelBellcrank.axis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderShovelBellcrank.bucketAxis);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderShovelBellcrank.bucketLink);
            _backhoeLoaderComponents.Add(
                backhoeLoaderDescriptor.LoaderShovelBellcrank.front);
        }

        public override void Play(int index)
        {
            var transformData = RecordData.Get(index);

            // With a count of 36 every part is set. With a smaller count the trailing parts are
            // left as they are.
            for(int i = 0; i < _length; i++)
            {
                // Values are world-space. If a part's parent comes later in the list, moving that
                // parent in the same loop also carries the already-placed child, so list order
                // matters for nested parts.
                _backhoeLoaderComponents[i].position = transformData.Transforms[i].Position;
                _backhoeLoaderComponents[i].eulerAngles = transformData.Transforms[i].Rotation;
            }
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
            // The default data for this player is this single 16-bit count.
            _length = reader.ReadInt16();
        }

        /// <summary>
        /// Overrides the base loader so each frame is built with the known transform count; the
        /// base loader uses a parameterless constructor. Layout: short count, then int32 index plus
        /// frame pairs, ended by an int32 of -1.
        /// </summary>
        public override void LoadData(BinaryReader reader, int lastIndex)
        {
            LoadDefaultData(reader);

            // -1 ends the loop. If the stream ends before that, ReadInt32 throws
            // EndOfStreamException.
            for (int index = reader.ReadInt32(); index != -1; index = reader.ReadInt32())
            {
                var data =
                    new TellaDor.Services.Replay.DataTypes.ReplayMultipleTransformData(_length);
                data.Read(reader);
                RecordData.Add(index, data);
            }

            // Hands the final index to the collection so the timeline is closed up to it.
            RecordData.FinishTimeline(lastIndex);
        }

        /// <summary>
        /// Called from the base OnDestroy after the recorded frames are released.
        /// </summary>
        protected override void DoDestroy()
        {
            _backhoeLoaderComponents.Clear();
            _backhoeLoaderComponents = null;
        }
    }
}
