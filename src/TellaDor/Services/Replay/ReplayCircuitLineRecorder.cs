/*
 * Records a circuit LineRenderer once, on the first recorded frame only. The data is a flat float
 * array: start width, material RGBA, then x, y, z for each point. The float count is written as a
 * short before the data, which is the header ReplayCircuitLinePlayer reads. Rate and memory
 * reservation are both set to 1.
 */
using System;
using System.Collections.Generic;
using TellaDor.Services.Replay.DataTypes;
using TellaDor.Graphics;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayCircuitLineRecorder : ReplayBaseRecorder
    {
        private ReplayMultipleFloatData data;
        private LineRenderer lr;

        public override RecorderID ID
        {
            get { return RecorderID.CIRCUIT_LINE; }
        }

        protected override void Init()
        {
            lr = GetComponent<CircuitLineRendererDescriptor>().circuitLineRenderer;
        }

        protected override void WriteDefaultData()
        {
        }

        private Vector3[] GetLinePoints()
        {
            Vector3[] positions = new Vector3[lr.positionCount];
            // GetPositions fills an array sized exactly to positionCount.
            lr.GetPositions(positions);

            return positions;
        }

        private float[] GetFloatArray(Vector3[] positions)
        {
            float[] floatArray = new float[positions.Length * 3];

            for (int i = 0; i < positions.Length; i++)
            {
                floatArray[i * 3] = positions[i].x;
                floatArray[i * 3 + 1] = positions[i].y;
                floatArray[i * 3 + 2] = positions[i].z;
            }

            return floatArray;
        }

        protected override void DoRecord()
        {
            // Points times 3 plus 5 status floats, e.g. 4 points give 17. A short holds up to
            // 32767, which covers 10920 points.
            short arrayLength = (short) (lr.positionCount * 3 + 5);
            Writer.Write(arrayLength);

            // End width is not stored; the player applies start width to both ends.
            float[] lineStatus = new float[]
            {
                lr.startWidth, lr.material.color.r, lr.material.color.g, lr.material.color.b,
                lr.material.color.a
            };
            float[] pos = GetFloatArray(GetLinePoints());

            float[] lineData = new float[arrayLength];

            // Status takes slots 0 to 4, and coordinates start at slot 5.
            lineStatus.CopyTo(lineData, 0);
            pos.CopyTo(lineData, 5);

            data = new ReplayMultipleFloatData(lineData);

            data.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            // Only the first frame is written, so later line changes are not captured.
            return FirstFrame;
        }

        public override bool ShouldAddRecorder()
        {
            return GetComponent<CircuitLineRendererDescriptor>().IsNotNull();
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            Rate = 1;
            MemoryReservationInKiloBytes = 1;
        }
    }
}
