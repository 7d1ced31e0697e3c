using UnityEngine;

/// <summary>
/// The particle transforms sent over the network or stored in a replay, compressed (deltas and rotations in bytes, with
/// full positions now and then to correct them); whoever decodes them hands the results on through OnDataUpdated.
/// </summary>
public class TransformDataCompressor
{
    public enum transformState
    {
        Alive,
        Dead
    }

    public struct ByteVector3
    {
        public byte x;
        public byte y;
        public byte z;
    }

    public struct CompressedTransformsData
    {
        public short Id;
        public ByteVector3 deltaPosition;
        public ByteVector3 rotation;
        public byte scale;
    }

    public struct PositionTransformDataCorrector
    {
        public short Id;
        public Vector3 position;
        public ByteVector3 rotation;
        public byte scale;
    }

    public struct ProcessedTransformData
    {
        public Vector3 newPosition;
        public Quaternion newRotation;
        public float newScale;
        public transformState state;
    }

    public delegate void DataUpdated(ProcessedTransformData[] data, float timeStamp);

    public event DataUpdated OnDataUpdated;

    /// <summary>Hands on the transforms decoded for a time stamp.</summary>
    public void SetProcessedData(ProcessedTransformData[] data, float timeStamp)
    {
        OnDataUpdated?.Invoke(data, timeStamp);
    }
}
