/*
 * Holds one particle system's replay state as four settable values that
 * ReplayMultipleParticleSystemsData reads and writes field by field; the object itself does no
 * I/O.
 */
namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayParticleSystemData
    {
        public ReplayParticleSystemData()
        {
        }

        public ReplayParticleSystemData(bool emissionEnabled, float startLifeTime, bool goEnabled, bool isEmitting, bool clear)
        {
            EmissionEnabled = emissionEnabled;
            StartLifeTime = startLifeTime;
            GoEnabled = goEnabled;
            IsEmitting = isEmitting;
        }

        public bool EmissionEnabled { get; set; }
        public float StartLifeTime { get; set; }
        public bool GoEnabled { get; set; }
        public bool IsEmitting { get; set; }

        public override bool Equals(object obj)
        {
            // All four values must match; StartLifeTime is compared exactly, so 1.0f and
            // 1.0000001f differ.
            return obj is ReplayParticleSystemData other && other.EmissionEnabled == EmissionEnabled && other.StartLifeTime == StartLifeTime
                   && other.GoEnabled == GoEnabled && other.IsEmitting == IsEmitting;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
