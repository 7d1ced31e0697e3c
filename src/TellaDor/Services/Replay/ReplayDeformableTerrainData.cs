/*
 * Serializes terrain vertex data for replay. A single tile holds an int array, written as a 16-bit
 * count followed by that many 32-bit values. The collection type holds a list of such tiles. The
 * collection's Read fills tiles that already exist, so it needs either the length constructor,
 * which creates that many empty tiles, or the list constructor; each tile then reads its own
 * count-prefixed array. Equals on both types compares contents element by element rather than
 * references.
 */
using System;
using System.Collections.Generic;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayDeformableTerrainData : ReplayBaseData
    {
        /// <summary>
        /// Set by the constructor or by Read, and set to null by Clear.
        /// </summary>
        public int[] VertexesCompressed;

        public ReplayDeformableTerrainData(int[] vertexesCompressed)
        {
            VertexesCompressed = vertexesCompressed;
        }

        public ReplayDeformableTerrainData()
        {
            // needed for instantiate
        }

        /// <summary>
        /// Reads a 16-bit count and then that many 32-bit values into a fresh array that replaces
        /// the current one; a count of 0 gives an empty array, not null.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader)
        {
            var count = reader.ReadInt16();
            var vertexes = new int[count];

            for (int i = 0; i < count; ++i)
            {
                vertexes[i] = reader.ReadInt32();
            }

            this.VertexesCompressed = vertexes;
        }

        /// <summary>
        /// Mirrors Read. The length is cast to short, so only arrays of at most short.MaxValue
        /// entries come back with the same count; an array of 3 values writes 2 + 3×4 = 14 bytes.
        /// </summary>
        public override void Write(System.IO.BinaryWriter writer)
        {
            var length = this.VertexesCompressed.GetLength(0);
            writer.Write((short)length);
            for (int i = 0; i < length; ++i)
            {
                writer.Write(this.VertexesCompressed[i]);
            }
        }

        public override void Clear()
        {
            this.VertexesCompressed = null;
        }

        /// <summary>
        /// Equal when both arrays have the same length and the same value at every index; any other
        /// type gives null from the as-cast and so false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var data = obj as ReplayDeformableTerrainData;

            if (ObjectUtil.IsNull(data))
            {
                return false;
            }

            if (this.VertexesCompressed.Length != data.VertexesCompressed.Length)
            {
                return false;
            }

            for (int i = 0; i < data.VertexesCompressed.Length; ++i)
            {
                if (this.VertexesCompressed[i] != data.VertexesCompressed[i])
                {
                    return false;
                }
            }

            return true;
        }
    }

    public class ReplayMultipleDeformableTerrainData : ReplayBaseData
    {
        /// <summary>
        /// Order matters: Equals pairs tile i here with tile i of the other instance.
        /// </summary>
        public List<ReplayDeformableTerrainData> Tiles = new List<ReplayDeformableTerrainData>();

        /// <summary>
        /// Number of tiles that Read and Equals walk; the parameterless constructor leaves it at 0,
        /// so Read then consumes nothing.
        /// </summary>
        private int length;

        /// <summary>
        /// Pre-fills the list with empty tiles so that Read can load each one in place; for length
        /// 3 the list holds three tiles whose arrays stay null until read.
        /// </summary>
        public ReplayMultipleDeformableTerrainData(int length)
        {
            this.length = length;
            this.Tiles = new List<ReplayDeformableTerrainData>(length);

            for (int i = 0; i < length; i++)
            {
                this.Tiles.Add(new ReplayDeformableTerrainData());
            }
        }

        public ReplayMultipleDeformableTerrainData()
        {
            // needed for instantiate
        }

        /// <summary>
        /// Keeps the caller's tile objects rather than copies, so later changes to them show up
        /// here.
        /// </summary>
        public ReplayMultipleDeformableTerrainData(List<ReplayDeformableTerrainData> data)
        {
            this.length = data.Count;
            this.Tiles.Clear();

            foreach (var t in data)
            {
                this.Tiles.Add(t);
            }
        }

        /// <summary>
        /// Each tile reads its own count-prefixed array; the list must hold at least length tiles.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader)
        {
            for (int i = 0; i < this.length; i++)
            {
                this.Tiles[i].Read(reader);
            }
        }

        /// <summary>
        /// Writes the tile count as a 16-bit prefix before the tiles' own prefixed arrays.
        /// </summary>
        public override void Write(System.IO.BinaryWriter writer)
        {
            writer.Write((short)this.Tiles.Count);
            foreach (var tile in this.Tiles)
            {
                tile.Write(writer);
            }
        }

        /// <summary>
        /// Empties the list and then drops it, leaving Tiles null.
        /// </summary>
        public override void Clear()
        {
            if (ObjectUtil.IsNotNull(this.Tiles))
            {
                this.Tiles.Clear();
                this.Tiles = null;
            }
        }

        /// <summary>
        /// Equal when both have the same length and each pair of tiles at the same index compares
        /// equal by content.
        /// </summary>
        public override bool Equals(object obj)
        {
            var data = obj as ReplayMultipleDeformableTerrainData;

            if (ObjectUtil.IsNull(data))
            {
                return false;
            }

            if (data.length != this.length)
            {
                return false;
            }

            for (int i = 0; i < this.length; ++i)
            {
                if (!data.Tiles[i].Equals(this.Tiles[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
