/*
 * Base for replay recorders, each owning a MemoryStream and BinaryWriter. AddRecorder creates the
 * component through the DI container and discards it if ShouldAddRecorder is false. Otherwise it
 * applies DefaultConfiguration before InitRecorder, because InitWriter sizes the stream from
 * MemoryReservationInKiloBytes. InitRecorder writes a short recorder ID and the default data. Each
 * Record(index) then writes an int32 index plus subclass data, but only while Ready and only if
 * HasToRecord agrees. On destroy, an initialized recorder runs Dispose, raises OnDispose while the
 * stream is still open, then closes writer and stream.
 */
using System.IO;
using ModestTree;
using UnityEngine;
using Zenject;

using System;

namespace TellaDor.Services.Replay
{
    public abstract class ReplayBaseRecorder : MonoBehaviour, IReplayRecorder
    {
        protected enum RecordStatus
        {
            NotReady,
            Ready
        }

        /// <summary>
        /// DefaultConfiguration sets this to 4; subclasses replace it.
        /// </summary>
        public int Rate { get; protected set; }

        public int MemoryReservationInKiloBytes { get; protected set; }

        public MemoryStream RecordStream
        {
            get { return memoryStream; }
        }

        protected abstract void Init();

        /// <summary>
        /// Order: mark Ready, create a fresh writer, write the ID as a short, run subclass Init,
        /// then write default data. Anything Init writes sits between the ID and the default data.
        /// </summary>
        public void InitRecorder()
        {
            Status = RecordStatus.Ready;
            InitWriter();
            Writer.Write((short) ID);
            Init();
            WriteDefaultData();
            initialized = true;
        }

        /// <summary>
        /// Creates a new stream, so anything written earlier is no longer reachable through
        /// RecordStream.
        /// </summary>
        protected void WriteID()
        {
            InitWriter();
            Writer.Write((short) ID);
        }

        protected BinaryWriter Writer
        {
            get { return writer; }
        }

        protected bool FirstFrame
        {
            get { return firstFrame; }
        }

        protected RecordStatus Status { get; set; }

        protected void InitWriter()
        {
            // Initial capacity is the reservation times 1000 bytes, e.g. 4 gives 4000. The
            // MemoryStream still grows beyond that when written.
            memoryStream = new MemoryStream(MemoryReservationInKiloBytes * 1000);
            writer = new BinaryWriter(memoryStream);
        }

        /// <summary>
        /// Updated on every Record call, even when nothing is written, so subclasses can read the
        /// current frame index.
        /// </summary>
        protected int lastIndex = 0;

        public void Record(int index)
        {
            lastIndex = index;
            if (!NeedToRecord(index))
            {
                return;
            }

            Writer.Write(index);
            DoRecord();
            // Cleared only after a frame is actually written. HasToRecord implementations that OR
            // in FirstFrame therefore always produce a first frame.
            firstFrame = false;
        }

        protected abstract void WriteDefaultData();

        protected abstract void DoRecord();

        protected abstract bool HasToRecord();

        public bool NeedToRecord(int index)
        {
            return Status == RecordStatus.Ready && HasToRecord();
        }

        bool initialized = false;

        private void OnDestroy()
        {
            // Skips cleanup for recorders that never ran InitRecorder, such as ones rejected in
            // AddRecorder, since they have no writer.
            if (!initialized) return;
            Dispose();
            if(OnDispose != null)
                OnDispose(this);
            CloseRecorder();
        }

        protected virtual void Dispose() { }

        public event Action<IReplayRecorder> OnDispose;

        public virtual void DefaultConfiguration()
        {
            Rate = 4;
            MemoryReservationInKiloBytes = 4;
        }

        public static bool AddRecorder<T>(GameObject go, DiContainer container)
            where T : MonoBehaviour, IReplayRecorder
        {
            T recorder;

            return AddRecorder<T>(go, container, out recorder);
        }

        public static bool AddRecorder<T>(GameObject go, DiContainer container, out T recorder)
            where T : MonoBehaviour, IReplayRecorder
        {
            recorder = container.InstantiateComponent<T>(go);
            // A rejected recorder is disabled and destroyed, the out parameter is set to null, and
            // false is returned.
            if (!recorder.ShouldAddRecorder())
            {
                recorder.enabled = false;
                Destroy(recorder);
                recorder = null;
                return false;
            }

            recorder.DefaultConfiguration();

            recorder.InitRecorder();

            return true;
        }

        private bool firstFrame = true;
        private BinaryWriter writer;
        private MemoryStream memoryStream;

        private void CloseRecorder()
        {
            Writer.Flush();
            Writer.Close();

            RecordStream.Flush();
            RecordStream.Close();
        }

        public abstract RecorderID ID { get; }

        public abstract bool ShouldAddRecorder();
    }
}
