/*
 * Plays back recorded terrain particle snapshots by handing each one to the deformable-terrain
 * service. During normal play it applies a snapshot only when the playback index reaches the next
 * stored entry, which it tracks in nextIndexToCheck. After an unpause or a rewind, it first
 * applies the exact snapshot for the current index. LoadData fills the timeline from a stream of
 * Int32 index and snapshot pairs ended by -1.
 */
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayDeformableTerrainParticlesPlayer : ReplayBasePlayer<ReplayDeformableTerrainParticlesData>
    {
        [Inject] private IDeformableTerrainsOperationsService deformableTerrainService;
        /// <summary>
        /// Index at or after which the next stored snapshot is looked up; PlayTo resets it to the
        /// current index so the next PlayToFuture looks up again.
        /// </summary>
        private int nextIndexToCheck;
        private ReplayDeformableTerrainParticlesData data;

        private bool unPaused = false;

        public override void InitPlayer() => data = new ReplayDeformableTerrainParticlesData();

        public override void Play(int index)
        {
            // After an unpause, the current frame is applied in full once before forward lookups
            // resume.
            if (unPaused)
            {
                PlayTo(index);
                unPaused = false;
            }            
            PlayToFuture(index);
        }

        public override void Pause()
        {
            deformableTerrainService.ParticlesPause(true);
        }

        private void PlayToFuture(int index)
        {
            if (index >= nextIndexToCheck)
            {
                // GetNextValid returns the snapshot and the next index to check; when that index
                // is -1, nothing is applied.
                data = RecordData.GetNextValid(index, out nextIndexToCheck);
                if (nextIndexToCheck != -1)
                {
                    deformableTerrainService.ApplyReplayMessageDataToParticles(data.Data);
                }
            }
        }

        private void PlayTo(int index)
        {
            data = RecordData.Get(index);
            deformableTerrainService.ApplyReplayMessageDataToParticles(data.Data);
            nextIndexToCheck = index;
        }

        public override void RewindTo(int index)
        {
            // Replays up to 110 frames before the target: rewinding to 300 plays frames 190 to
            // 299, and rewinding to 50 plays frames 0 to 49.
            int from = index - 110 < 0 ? 0 : index - 110;

            for (int i = from; i < index; i++)
            {
                PlayTo(i);
            }
            // Particle data is reset after this warm-up loop and before the target frame is
            // applied; particles are then unpaused.
            deformableTerrainService.ResetParticlesData();
            PlayTo(index);
            PlayToFuture(index);
            deformableTerrainService.ParticlesPause(false);
        }

        public override void Unpause()
        {
            unPaused = true;
            deformableTerrainService.ParticlesPause(false);
        }

        public override void LoadDefaultData(System.IO.BinaryReader reader)
        {
        }

        public override void LoadData(System.IO.BinaryReader reader, int lastIndex)
        {
            LoadDefaultData(reader);

            // Each entry is an Int32 index followed by a snapshot, and an index of -1 ends the
            // list.
            int index = reader.ReadInt32();

            while (index != -1)
            {
                
                ReplayDeformableTerrainParticlesData data = new ReplayDeformableTerrainParticlesData();
                data.Read(reader);
                RecordData.Add(index, data);

                index = reader.ReadInt32();
            }

            RecordData.FinishTimeline(lastIndex);
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();
        }

        private class RecordPreviousHeightData
        {
            public int index;
            public int x;
            public int z;
            public float prevHeight;

            public RecordPreviousHeightData(int _index, int _x, int _z, float _prevHeight)
            {
                index = _index;
                x = _x;
                z = _z;
                prevHeight = _prevHeight;
            }
        }
    }
}
