/*
 * Rebuilds the playback side of one recorded object from the replay stream. The constructor reads
 * a block count, then reads a 16-bit recorder ID for each block to pick a player type. It adds
 * that player as a component on the given object, initializes it and lets it read its own data.
 * Playback calls then go to every player in the order the blocks were read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace TellaDor.Services.Replay
{
    /// <summary>The players of one replayed object, read from its body of the replay file.</summary>
    public class ReplayPlayerController
    {
        /// <summary>
        /// Maps each recorder ID in the file to the component that plays it back; an ID missing
        /// here stops the whole load.
        /// </summary>
        private static readonly Dictionary<RecorderID, Type> PlayerTypes = new Dictionary<RecorderID, Type>
        {
            { RecorderID.MULTIPLE_TRANSFORMS, typeof(ReplayMultipleTransformsPlayer) },
            { RecorderID.CAMERAPIVOT, typeof(ReplayCameraPivotPlayer) },
            { RecorderID.CIRCUIT_LINE, typeof(ReplayCircuitLinePlayer) },
            { RecorderID.CONNECTED_STATUS, typeof(ReplayConnectedStatusPlayer) },
            { RecorderID.CYCLIST_ANIMATION, typeof(ReplayCyclistAnimationPlayer) },
            { RecorderID.DOLLY_TRANSFORMS, typeof(ReplayDolliesPlayer) },
            { RecorderID.DUMPER_BUCKET_TRANSFORM, typeof(ReplayDumperBucketRotationPlayer) },
            { RecorderID.DUMPER_BUCKET_LOAD, typeof(ReplayDumperLoadPlayer) },
            { RecorderID.DUMPER_TRANSFORMS, typeof(ReplayDumperPlayer) },
            { RecorderID.ENVIRONMENT, typeof(ReplayEnvironmentPlayer) },
            { RecorderID.MULTIPLE_PLATE, typeof(ReplayMultiplePlatesPlayer) },
            { RecorderID.MULTIPLE_WHEELS, typeof(ReplayMultipleWheelsPivotPlayer) },
            { RecorderID.NET_SPAWNED_PARTICLES, typeof(ReplayNetSpawnedParticlesPlayer) },
            { RecorderID.OFFSET_TEXTURE, typeof(ReplayOffsetTexturePlayer) },
            { RecorderID.OPTIONAL_CARGO_PIECES, typeof(ReplayOptionalCargoPlayer) },
            { RecorderID.PARTICLE_SHAPE_SYSTEM, typeof(ReplayParticleShapeSystemPlayer) },
            { RecorderID.USERVEHICLE_ROTARYLIGHTS, typeof(ReplayUserVehicleRotaryLightsPlayer) },
            { RecorderID.BACKHOE_LOADER_TRANSFORMS, typeof(ReplayBackhoeLoaderPlayer) },
            { RecorderID.DEFORMABLEMESH, typeof(ReplayDeformableTerrainPlayer) },
            { RecorderID.DEFORMABLE_TERRAIN_AGX, typeof(ReplayDeformableTerrainAGXPlayer) },
            { RecorderID.DEF_TERRAIN_PARTICLES, typeof(ReplayDeformableTerrainParticlesPlayer) },
        };

        private readonly List<IReplayPlayer> _players = new List<IReplayPlayer>();

        public GameObject ReplayGo { get; private set; }

        public ReplayPlayerController(GameObject go, DiContainer container, BinaryReader reader, int lastIndex)
        {
            ReplayGo = go;
            // Matches the per-object recorder count that ReplayRecordingService writes before the
            // recorder bytes.
            int blocks = reader.ReadInt32();
            for (int i = 0; i < blocks; i++)
            {
                // This is read as Int16, so each recorder's stream must begin with its ID in two
                // bytes.
                RecorderID id = (RecorderID)reader.ReadInt16();
                Type playerType;
                if (!PlayerTypes.TryGetValue(id, out playerType))
                {
                    // Blocks carry no length, so an unknown block cannot be skipped without the
                    // reader losing its place.
                    throw new InvalidDataException("Replay: no player for recorder " + id);
                }
                // Zenject creates the component on the object and injects its dependencies.
                IReplayPlayer player = (IReplayPlayer)container.InstantiateComponent(playerType, go);
                player.InitPlayer();
                // The next block's ID is read right after this returns, so LoadData must leave the
                // reader past its own data and the -1 that follows it.
                player.LoadData(reader, lastIndex);
                _players.Add(player);
            }
        }

        public void Play(int index) { _players.ForEach(player => player.Play(index)); }
        public void RewindTo(int index) { _players.ForEach(player => player.RewindTo(index)); }
        public void Pause() { _players.ForEach(player => player.Pause()); }
        public void Unpause() { _players.ForEach(player => player.Unpause()); }
        public void FinishInitialization() { _players.ForEach(player => player.FinishInitialization()); }

        public void Destroy()
        {
            // Destroying the object also removes the player components on it at the end of the
            // frame.
            _players.Clear();
            Object.Destroy(ReplayGo);
        }
    }
}
