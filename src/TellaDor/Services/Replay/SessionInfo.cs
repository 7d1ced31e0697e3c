/*
 * Carries the recording time, which ReplayRecordingService fills with local DateTime.Now.
 */
using System;

namespace TellaDor.Services.Replay
{
    public class SessionInfo
    {
        public DateTime RecordedAt;
    }
}
