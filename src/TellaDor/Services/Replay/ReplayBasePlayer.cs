/*
 * Base for replay players. It keeps a collection of frames of type T keyed by frame index and
 * leaves the job of restoring a frame's state to subclasses through Play. LoadData reads default
 * data, then int32 index and frame pairs until -1, then closes the timeline at lastIndex. RewindTo
 * rebuilds state by replaying the preceding frames. OnDestroy releases the frames before the
 * subclass hook runs.
 */
using System.IO;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public abstract class ReplayBasePlayer<T> : MonoBehaviour, IReplayPlayer
        where T : ReplayBaseData, new()
    {
        protected ReplayDataCollection<T> RecordData
        {
            get { return record; }
        }

        private ReplayDataCollection<T> record = new ReplayDataCollection<T>();

        public virtual void FinishInitialization() { }

        public virtual void Pause() { }

        public virtual void Unpause() { }

        public abstract void InitPlayer();

        public virtual void LoadData(BinaryReader reader, int lastIndex)
        {
            LoadDefaultData(reader);

            for (int index = reader.ReadInt32(); index != -1; index = reader.ReadInt32())
            {
                // The new() constraint allows only parameterless construction; players whose
                // frames need a size override LoadData.
                T data = new T();
                data.Read(reader);
                RecordData.Add(index, data);
            }

            RecordData.FinishTimeline(lastIndex);
        }

        public abstract void Play(int index);

        public virtual void RewindTo(int index)
        {
            // The start is clamped at 0, so at most 101 frames are replayed: index 250 plays 150
            // to 250, and index 40 plays 0 to 40.
            for (int i = (index - 100 > 0 ? index - 100 : 0); i <= index; i++)
            {
                Play(i);
            }
        }

        public abstract void LoadDefaultData(BinaryReader reader);

        private void OnDestroy()
        {
            record.Destroy();
            DoDestroy();
        }

        protected virtual void DoDestroy()
        {
        }
    }
}
