/*
 * Replays emission, playing state, and shape position and scale for the particle systems under
 * this object. LoadData reads the particle count, then time and frame pairs until a time of -1,
 * and closes the timeline at lastIndex. Play skips a frame equal to the last one applied;
 * otherwise entry i updates particles[i], touching emission and the shape module only where a
 * value differs.
 */
using System;
using System.IO;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;
using static TellaDor.Services.Replay.ReplayParticleShapeSystemData;
using TellaDor;

namespace TellaDor.Services.Replay
{
    public class ReplayParticleShapeSystemPlayer : ReplayBasePlayer<ReplayMultipleParticleShapeSystemsData>
    {
        private int length;
        private ParticleSystem[] particles;
        /// <summary>
        /// Empty status used only as the comparison target for the first Play.
        /// </summary>
        private ReplayMultipleParticleShapeSystemsData lastStatus;

        public override void InitPlayer()
        {
            particles = GetComponentsInChildren<ParticleSystem>();
            lastStatus = new ReplayMultipleParticleShapeSystemsData();
        }
        public override void LoadDefaultData(BinaryReader reader)
        {
            length = reader.ReadInt16();
        }

        public override void LoadData(BinaryReader reader, int lastIndex)
        {
            LoadDefaultData(reader);
            for (var time = reader.ReadInt32(); time != -1; time = reader.ReadInt32())
            {
                var data = new ReplayMultipleParticleShapeSystemsData(length);
                data.Read(reader);
                RecordData.Add(time, data);
            }
            RecordData.FinishTimeline(lastIndex);
        }

        protected override void DoDestroy()
        {
            particles = null;
        }

        public override void Play(int index)
        {
            var status = RecordData.Get(index);
            if (status.Equals(lastStatus))
            {
                return;
            }

            lastStatus = status;

            // Entry i drives particles[i], so the children must be found in the same order as when
            // recorded, with at least length of them.
            for(int i=0;i<length;++i)
            {
                // Module structs such as emission and shape write straight through to the particle
                // system, so assigning to these locals changes it.
                var emission = particles[i].emission;
                if(emission.enabled != status.ReplayParticleShapeSystemsData[i].EmissionEnabled)
                {
                    emission.enabled = status.ReplayParticleShapeSystemsData[i].EmissionEnabled;
                }
                if(status.ReplayParticleShapeSystemsData[i].IsEmitting)
                {
                    particles[i].Play();
                }
                else
                {
                    particles[i].Stop();
                }
                var shapeModule = particles[i].shape; 
                if(shapeModule.position != status.ReplayParticleShapeSystemsData[i].ShapePosition)
                {
                    shapeModule.position = status.ReplayParticleShapeSystemsData[i].ShapePosition;
                }
                if(shapeModule.scale != status.ReplayParticleShapeSystemsData[i].ShapeScale)
                {
                    shapeModule.scale = status.ReplayParticleShapeSystemsData[i].ShapeScale;
                }
            }
        }
    }
}
