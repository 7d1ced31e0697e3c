/*
 * Data types for compressed and decoded transform records, plus an event hub. SetProcessedData
 * hands a decoded batch and its timestamp to the OnDataUpdated subscribers and does nothing when
 * none are attached. The class itself encodes and decodes nothing.
 */
using UnityEngine;

public class TransformDataCompressor
{
    public enum transformState
    {
        Alive,
        Dead
    }

    /// <summary>
    /// One byte per axis, so each component holds a value from 0 to 255.
    /// </summary>
    public struct ByteVector3
    {
        public byte x;
        public byte y;
        public byte z;
    }

    /// <summary>
    /// Nine bytes of fields: a two-byte id, two byte triples and one scale byte.
    /// </summary>
    public struct CompressedTransformsData
    {
        public short Id;
        public ByteVector3 deltaPosition;
        public ByteVector3 rotation;
        public byte scale;
    }

    /// <summary>
    /// Like the compressed record, but it carries a full Vector3 position instead of a byte-encoded
    /// delta.
    /// </summary>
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

    public void SetProcessedData(ProcessedTransformData[] data, float timeStamp)
    {
        OnDataUpdated?.Invoke(data, timeStamp);
    }
}
