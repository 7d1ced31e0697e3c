/*
 * Base for every replay sample type; each subclass defines its binary layout, value equality and
 * reset, and may override Interpolate.
 */
using System.IO;
using Preconditions;

namespace TellaDor.Services.Replay.DataTypes
{
    public abstract class ReplayBaseData
    {
        /// <summary>
        /// Largest frame gap over which subclasses blend samples.
        /// </summary>
        protected int interpolationLimit = 120;
        
        public abstract void Read(BinaryReader reader);
        public abstract void Write(BinaryWriter writer);
        public abstract void Clear();
        public abstract override bool Equals(object obj);

        public virtual ReplayBaseData Interpolate(ReplayBaseData baseData, ReplayBaseData nextData, float time, int frameDistance)
        {
            // By default there is no blending, and the earlier sample is returned unchanged.
            return baseData;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

}
