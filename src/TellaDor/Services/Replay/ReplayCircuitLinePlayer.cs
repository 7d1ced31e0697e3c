/*
 * Replays a circuit LineRenderer from a recorded float array laid out as width, r, g, b, a, then
 * x, y, z per point. LoadDefaultData takes the first record's index and the float count. LoadData
 * stores every frame under key 0. Play rebuilds width, material color and point list from that
 * layout.
 */
using System.Collections.Generic;
using System.IO;
using TellaDor.Services.Replay.DataTypes;
using TellaDor.Graphics;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayCircuitLinePlayer : ReplayBasePlayer<ReplayMultipleFloatData>
    {
        private LineRenderer lr;
        private float lineWidth;
        private int length;

        public override void InitPlayer()
        {
            lr = GetComponent<CircuitLineRendererDescriptor>().circuitLineRenderer;
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
            // Consumes the first record's int32 index. Only when it is 0 does it read the short
            // float count that precedes the data; otherwise the length becomes -1.
            int firstIndex = reader.ReadInt32();
            length = (firstIndex == 0) ? (int) reader.ReadInt16() : -1;
        }

        public override void LoadData(BinaryReader reader, int lastIndex)
        {
            LoadDefaultData(reader);

            // Starts at 0 without reading, since LoadDefaultData already consumed the first index.
            // Later indices are read until -1, and each frame is stored under key 0 with the same
            // header length.
            for (int index = 0; index != -1; index = reader.ReadInt32())
            {
                ReplayMultipleFloatData data = new ReplayMultipleFloatData(length);
                data.Read(reader);
                RecordData.Add(0, data);
            }

            RecordData.FinishTimeline(lastIndex);
        }

        private Vector3[] GetVectorArray(List<float> floatList)
        {
            // A bad count is only logged. Integer division then drops the leftover floats, e.g. 10
            // floats give 3 points.
            if (floatList.Count % 3 != 0)
            {
                Debug.LogError("floatList must be a multiple of 3, as it contains positions");
            }

            int vectorListLength = floatList.Count / 3;

            Vector3[] vectorArray = new Vector3[vectorListLength];
            Vector3 currentVector = Vector3.zero;

            for (int i = 0; i < vectorListLength; i++)
            {
                currentVector.x = floatList[i * 3];
                currentVector.y = floatList[i * 3 + 1];
                currentVector.z = floatList[i * 3 + 2];
                vectorArray[i] = currentVector;
            }

            return vectorArray;
        }

        private void SetLinePositions(Vector3[] posArray)
        {
            // The count is set first so it matches the array that SetPositions copies.
            lr.positionCount = posArray.Length;
            lr.SetPositions(posArray);
        }

        public override void Play(int index)
        {
            var lineData = RecordData.Get(index);

            // Only one width is recorded, so it is used for both ends.
            lr.startWidth = lineData.Status[0];
            lr.endWidth = lineData.Status[0];
            lr.material.color = new Color(lineData.Status[1], lineData.Status[2], lineData.Status[3],
                lineData.Status[4]);


            // Drops the five status floats, e.g. 11 floats leave 6 coordinates, which makes 2
            // points.
            var lineStatus = lineData.Status.GetRange(5, lineData.Status.Count - 5);
            SetLinePositions(GetVectorArray(lineStatus));
            lr.alignment = LineAlignment.TransformZ;
        }
    }
}
