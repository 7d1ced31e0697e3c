/*
 * Holds one snapshot of terrain particle transforms and serializes it as a fixed binary sequence.
 * Read expects an Int16 count of compressed transforms, each an Int16 id plus seven bytes of delta
 * position, rotation and scale. It then expects an Int16 count of position correctors, each an
 * Int16 id, three floats of position and four bytes of rotation and scale, followed by a float
 * time stamp. Nothing in the stream marks field boundaries, so Read must consume fields in exactly
 * the order Write emits them. Equality looks only at the time stamp.
 */
using System;
using System.IO;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayDeformableTerrainParticlesData : ReplayBaseData
    {
        /// <summary>
        /// Public, and replaced wholesale by the constructor, by Read or by Clear; the recorder
        /// passes its latest snapshot here directly.
        /// </summary>
        public ParticlesData Data;

        /// <summary>
        /// Wraps the given snapshot object itself rather than building a new one.
        /// </summary>
        public ReplayDeformableTerrainParticlesData(ParticlesData data)
        {
            Data = data;
        }

        /// <summary>
        /// Parameterless form used before Read, which replaces the arrays and the time stamp.
        /// </summary>
        public ReplayDeformableTerrainParticlesData()
        {
            Data = new ParticlesData();
        }

        public override void Read(BinaryReader reader)
        {
            int numItems = reader.ReadInt16();

            // Sized from the Int16 count, so a count of 0 yields an empty array and the loop does
            // nothing.
            TransformDataCompressor.CompressedTransformsData[] compressedTransforms = new TransformDataCompressor.CompressedTransformsData[numItems];
            for (int i = 0; i < numItems; i++)
            {
                compressedTransforms[i].Id = reader.ReadInt16();
                compressedTransforms[i].deltaPosition.x = reader.ReadByte();
                compressedTransforms[i].deltaPosition.y = reader.ReadByte();
                compressedTransforms[i].deltaPosition.z = reader.ReadByte();
                compressedTransforms[i].rotation.x = reader.ReadByte();
                compressedTransforms[i].rotation.y = reader.ReadByte();
                compressedTransforms[i].rotation.z = reader.ReadByte();
                compressedTransforms[i].scale = reader.ReadByte();
            }
            
            Data.transformsData = compressedTransforms;

            int numPositionCorrectors = reader.ReadInt16();
            TransformDataCompressor.PositionTransformDataCorrector[] positionCorrectors = 
                new TransformDataCompressor.PositionTransformDataCorrector[numPositionCorrectors];

            for(int i = 0; i < numPositionCorrectors; i++)
            {
                positionCorrectors[i].Id = reader.ReadInt16();
                positionCorrectors[i].position.x = reader.ReadSingle();
                positionCorrectors[i].position.y = reader.ReadSingle();
                positionCorrectors[i].position.z = reader.ReadSingle();
                positionCorrectors[i].rotation.x = reader.ReadByte();
                positionCorrectors[i].rotation.y = reader.ReadByte();
                positionCorrectors[i].rotation.z = reader.ReadByte();
                positionCorrectors[i].scale = reader.ReadByte();
            }

            // The time stamp comes after both arrays, matching its position at the end of Write.
            Data.timeStamp = reader.ReadSingle();
            Data.positionCorrector = positionCorrectors;
        }

        public override void Write(BinaryWriter writer)
        {
            // Both arrays must be non-null here; the recorder starts them as empty arrays, so a
            // first-frame write emits two counts of zero.
            int numItems = Data.transformsData.GetLength(0);
            // Counts are cast to Int16 to match the Int16 reads in Read.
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

        /// <summary>
        /// After Clear, Write and Equals dereference a null Data and throw until Data is assigned
        /// again.
        /// </summary>
        public override void Clear() => Data = null;

        public override bool Equals(object obj)
        {
            // A null object, or one that is not particle data, compares unequal.
            if(ObjectUtil.IsNull(obj as ReplayDeformableTerrainParticlesData))
            {
                return false;
            }

            ReplayDeformableTerrainParticlesData other = obj as ReplayDeformableTerrainParticlesData;

            // Two snapshots with the same time stamp count as equal, whatever their transforms
            // hold.
            if(other.Data.timeStamp != Data.timeStamp)
            {
                return false;
            }
            return true;
        }
    }
}
