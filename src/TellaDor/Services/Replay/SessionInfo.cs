using System;

namespace TellaDor.Services.Replay
{
    /// <summary>The recorded session, as the replay file's header holds it.</summary>
    public class SessionInfo
    {
        public DateTime RecordedAt;
    }
}
