using System;
using System.IO;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayDeformableTerrainParticlesData : ReplayBaseData
    {
        public ParticlesData Data;

        public ReplayDeformableTerrainParticlesData(ParticlesData data)
        {
            Data = data;
        }

        public ReplayDeformableTerrainParticlesData()
        {
            Data = new ParticlesData();
        }

        public override void Read(BinaryReader reader)
        {
            int numItems = reader.ReadInt16();

            TransformDataCompressor.CompressedTransformsData[] tempTransformData = new TransformDataCompressor.CompressedTransformsData[numItems];
            for (int i = 0; i < numItems; i++)
            {
                tempTransformData[i].Id = reader.ReadInt16();
                tempTransformData[i].deltaPosition.x = reader.ReadByte();
                tempTransformData[i].deltaPosition.y = reader.ReadByte();
                tempTransformData[i].deltaPosition.z = reader.ReadByte();
                tempTransformData[i].rotation.x = reader.ReadByte();
                tempTransformData[i].rotation.y = reader.ReadByte();
                tempTransformData[i].rotation.z = reader.ReadByte();
                tempTransformData[i].scale = reader.ReadByte();
            }
            
            Data.transformsData = tempTransformData;

            int numPositionCorrectors = reader.ReadInt16();
            TransformDataCompressor.PositionTransformDataCorrector[] nextTransformData = 
                new TransformDataCompressor.PositionTransformDataCorrector[numPositionCorrectors];

            for(int i = 0; i < numPositionCorrectors; i++)
            {
                nextTransformData[i].Id = reader.ReadInt16();
                nextTransformData[i].position.x = reader.ReadSingle();
                nextTransformData[i].position.y = reader.ReadSingle();
                nextTransformData[i].position.z = reader.ReadSingle();
                nextTransformData[i].rotation.x = reader.ReadByte();
                nextTransformData[i].rotation.y = reader.ReadByte();
                nextTransformData[i].rotation.z = reader.ReadByte();
                nextTransformData[i].scale = reader.ReadByte();
            }

            Data.timeStamp = reader.ReadSingle();
            Data.positionCorrector = nextTransformData;
        }

        public override void Write(BinaryWriter writer)
        {
            int numItems = Data.transformsData.GetLength(0);
            writer.Write((Int16)numItems);

            for (int i = 0; i < numItems; i++)
            {
                writer.Write(Data.transformsData[i].Id);
                writer.Write(Data.transformsData[i].deltaPosition.x);
                writer.Write(Data.transformsData[i].deltaPosition.y);
                writer.Write(Data.transformsData[i].deltaPosition.z);
                writer.Write(Data.transformsData[i].rotation.x);
                writer.Write(Data.transformsData[i].rotation.y);
                writer.Write(Data.transformsData[i].rotation.z);
                writer.Write(Data.transformsData[i].scale);
            }

            int correctorSize = Data.positionCorrector.GetLength(0);
            writer.Write((Int16)correctorSize);
            for (int i = 0; i < correctorSize; i++)
            {
                writer.Write(Data.positionCorrector[i].Id);
                writer.Write(Data.positionCorrector[i].position.x);
                writer.Write(Data.positionCorrector[i].position.y);
                writer.Write(Data.positionCorrector[i].position.z);
                writer.Write(Data.positionCorrector[i].rotation.x);
                writer.Write(Data.positionCorrector[i].rotation.y);
                writer.Write(Data.positionCorrector[i].rotation.z);
                writer.Write(Data.positionCorrector[i].scale);
            }

            writer.Write(Data.timeStamp);
        }

        public override void Clear() => Data = null;

        public override bool Equals(object obj)
        {
            if(ObjectUtil.IsNull(obj as ReplayDeformableTerrainParticlesData))
            {
                return false;
            }

            ReplayDeformableTerrainParticlesData other = obj as ReplayDeformableTerrainParticlesData;

            if(other.Data.timeStamp != Data.timeStamp)
            {
                return false;
            }
            return true;
        }
    }
}
