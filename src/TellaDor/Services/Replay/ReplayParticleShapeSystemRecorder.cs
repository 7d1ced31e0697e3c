/*
 * Records emission, playing state, and shape position and scale for every particle system under an
 * object that has a BladeParticlesFXManager. Init takes the first sample, and WriteDefaultData
 * writes the particle count. Each tick, HasToRecord takes a fresh sample and compares it with the
 * last one written; DoRecord then writes the fresh sample and keeps it as the new reference.
 */
using System.Collections.Generic;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;
using static TellaDor.Services.Replay.ReplayParticleShapeSystemData;
using TellaDor;

namespace TellaDor.Services.Replay
{
    public class ReplayParticleShapeSystemRecorder : ReplayBaseRecorder
    {
        public override RecorderID ID
        {
            get { return RecorderID.PARTICLE_SHAPE_SYSTEM; }
        }

        private ReplayMultipleParticleShapeSystemsData status;
        private ReplayMultipleParticleShapeSystemsData currentStatus;
        private ParticleSystem[] particles;

        protected override void Init()
        {
            particles = GetComponentsInChildren<ParticleSystem>();
            status = GetCurrentStatus();

            // Starting both fields from the same sample means no change is seen until the
            // particles change; FirstFrame still forces the first write.
            currentStatus = status;
        }

        protected override void WriteDefaultData()
        {
            Writer.Write((short)particles.Length);
        }

        protected override void DoRecord()
        {
            // Relies on HasToRecord having just refreshed currentStatus.
            status = currentStatus;
            status.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            currentStatus = GetCurrentStatus();
            // Returns true when the new sample differs from the last written one, or always on the
            // first frame.
            return !currentStatus.Equals(status) || FirstFrame;
        }

        private ReplayMultipleParticleShapeSystemsData GetCurrentStatus()
        {
            var list = new List<ReplayParticleShapeSystemData>();
            for (var i = 0; i < particles.Length; ++i)
            {
                list.Add(new ReplayParticleShapeSystemData(particles[i].emission.enabled,
                                                         particles[i].isPlaying,
                                                         particles[i].shape.position,
                                                         particles[i].shape.scale));
            }
            return new ReplayMultipleParticleShapeSystemsData(list, false);
        }

        public override bool ShouldAddRecorder()
        {
            return ObjectUtil.IsNotNull(GetComponent<BladeParticlesFXManager>());
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            this.Rate = 10;
        }
    }
}
