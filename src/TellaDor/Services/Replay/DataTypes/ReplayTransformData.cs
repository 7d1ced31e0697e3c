/*
 * Holds a replay sample of a transform's world position and Euler rotation, stored as six floats:
 * position x, y, z, then rotation x, y, z. Read must consume them in the order Write produces.
 */
using System.IO;
using UnityEngine;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayTransformData : ReplayBaseData
    {
        public Vector3 Position;
        public Vector3 Rotation;

        public ReplayTransformData()
        {
        }

        public ReplayTransformData(Transform transform)
        {
            Position = transform.position;
            // eulerAngles is the world rotation in degrees, each angle between 0 and 360.
            Rotation = transform.eulerAngles;
        }

        public override void Read(BinaryReader reader)
        {
            Position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            Rotation = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(Position.x);
            writer.Write(Position.y);
            writer.Write(Position.z);
            writer.Write(Rotation.x);
            writer.Write(Rotation.y);
            writer.Write(Rotation.z);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ReplayTransformData;
            // Unity's Vector3 == compares within a small tolerance, so nearly equal samples count
            // as equal.
            return other != null && other.Position == Position && other.Rotation == Rotation;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Clear()
        {
        }
    }
}
