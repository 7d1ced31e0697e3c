/*
 * Defines a recorder that captures numbered frames into a MemoryStream at a set rate, with an
 * event that passes the recorder itself.
 */
using System;
using System.IO;

namespace TellaDor.Services.Replay
{
    public interface IReplayRecorder
    {
        RecorderID ID { get; }
        int Rate { get; }
        MemoryStream RecordStream { get; }
        event Action<IReplayRecorder> OnDispose;
        bool ShouldAddRecorder();
        void DefaultConfiguration();
        void InitRecorder();
        void Record(int index);
    }
}
