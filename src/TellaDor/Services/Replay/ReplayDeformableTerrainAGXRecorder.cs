/*
 * Records deformable-terrain vertex changes for replay, one terrain at a time, through a single
 * shared data buffer. When the terrain service is ready, it reads the record interval from
 * configuration and subscribes to the modify, reset and stop callbacks. A modification starts or
 * resumes a per-terrain coroutine, which samples the vertices modified since connection once per
 * interval. A sample or reset that differs from the last captured value is copied into lastData
 * and raises hasToRecord; the base recorder then calls DoRecord, which writes the buffer and
 * clears the flag. A stop callback only marks the terrain paused: its coroutine keeps running and
 * yields each frame until resumed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TellaDor.Configuration;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayDeformableTerrainAGXRecorder : ReplayBaseRecorder
    {
        /// <summary>
        /// Serialized default, overwritten from configuration in OnTerrainServiceReady before any
        /// coroutine reads it.
        /// </summary>
        [SerializeField] private float recordInterval = 0.1f;
        /// <summary>
        /// data is the one buffer written by DoRecord and shared by every terrain's coroutine and
        /// by resets; lastData holds the last captured value so an unchanged sample is not recorded
        /// again.
        /// </summary>
        private readonly ReplayDeformableTerrainAGXData data = new ReplayDeformableTerrainAGXData();
        private readonly ReplayDeformableTerrainAGXData lastData = new ReplayDeformableTerrainAGXData();
        [InjectOptional] private readonly IDeformableTerrainsOperationsService terrainService;
        /// <summary>
        /// Both maps are keyed by terrain id and filled for each terrain known when the service
        /// becomes ready; a null coroutine entry means sampling for that terrain has not started
        /// yet.
        /// </summary>
        private readonly Dictionary<int, Coroutine> recordCoroutines = new Dictionary<int, Coroutine>();
        private readonly Dictionary<int, bool> isCoroutinePaused = new Dictionary<int, bool>();
        [Inject] private readonly IConfiguration configuration;
        private bool hasToRecord;

        public override RecorderID ID => RecorderID.DEFORMABLE_TERRAIN_AGX;

        public override bool ShouldAddRecorder()
        {
            return terrainService != null && GetComponent<ReplayServicesDescriptor>() != null;
        }

        protected override void DoRecord()
        {
            data.Write(Writer);
            hasToRecord = false;
        }

        protected override bool HasToRecord()
        {
            // FirstFrame forces one write on the first tick even when no terrain has changed, and
            // the buffer then holds its initial contents.
            return hasToRecord || FirstFrame;
        }

        protected override void Init()
        {
            // Covers both orders: if the service is already ready, setup runs now; otherwise it
            // waits for the ready event.
            if (terrainService.IsServiceReady)
            {
                OnTerrainServiceReady(terrainService);
            }
            else
            {
                terrainService.OnServiceReady += OnTerrainServiceReady;
            }
        }

        private void OnTerrainServiceReady(IService service)
        {
            // Commas become dots before an invariant-culture parse, so a configured "0,5" and
            // "0.5" both give 0.5 seconds.
            recordInterval = float.Parse(configuration.GetValue("Configuration_Terrain_Record_Interval").Replace(",","."), CultureInfo.InvariantCulture);
            // With an interval of zero or less, no terrain is subscribed, so nothing more is
            // recorded after the first frame.
            if (recordInterval > 0)
            {
                foreach (var terrainId in terrainService.TerrainManager.Terrains.Keys)
                {
                    recordCoroutines[terrainId] = null;
                    isCoroutinePaused[terrainId] = false;
                }

                terrainService.TerrainManager.SubscribeToTerrainUpdates(HandleOnTerrainModified, HandleOnTerrainReset,
                    HandleOnTerrainModificationsStopped);
            }
        }

        private void HandleOnTerrainModified(int terrainId, List<TerrainVertex> modifiedVertices)
        {
            // The first modification of a terrain starts its sampling coroutine; later
            // modifications only clear its pause flag.
            if (recordCoroutines[terrainId] == null)
            {
                recordCoroutines[terrainId] = StartCoroutine(RecordTerrain(terrainId));
                isCoroutinePaused[terrainId] = false;
            }
            else if (isCoroutinePaused[terrainId])
            {
                ResumeRecording(terrainId);
            }
        }

        private void HandleOnTerrainModificationsStopped(int terrainId)
        {
            PauseRecording(terrainId);
        }

        private void HandleOnTerrainReset(int terrainId)
        {
            // A reset is captured as the terrain id with an empty vertex array and is marked for
            // writing only if it differs from the last captured value.
            data.terrainId = terrainId;
            data.modifiedVertices = Array.Empty<byte>();

            if (!lastData.Equals(data))
            {
                data.CopyTo(lastData);
                hasToRecord = true;
            }
        }

        public void PauseRecording(int terrainId)
        {
            isCoroutinePaused[terrainId] = true;
        }

        public void ResumeRecording(int terrainId)
        {
            isCoroutinePaused[terrainId] = false;
        }


        /// <summary>
        /// Runs for the recorder's lifetime, one instance per terrain, until Dispose stops it.
        /// </summary>
        private IEnumerator RecordTerrain(int terrainId)
        {
            while (true)
            {
                // The buffer is shared, so sampling while another terrain's write is pending would
                // overwrite that change; this terrain waits frame by frame until DoRecord clears
                // hasToRecord.
                if (isCoroutinePaused[terrainId] || (hasToRecord && data.terrainId != terrainId))
                {
                    yield return null; // Wait until resumed, or until another terrain's change is recorded
                    continue;
                }

                data.terrainId = terrainId;
                // The vertex list is cumulative since connection, so each record carries the
                // terrain's full modified set, converted to bytes for writing.
                data.modifiedVertices =
                    DeformableTerrainManager.ConvertToByteArray(
                        terrainService.TerrainManager.ModifiedVerticesSinceConnection(terrainId));

                if (!lastData.Equals(data))
                {
                    data.CopyTo(lastData);
                    hasToRecord = true;
                }

                // After a sample, the next check happens only after recordInterval seconds,
                // whereas the paused branch checks again every frame.
                yield return new WaitForSeconds(recordInterval);
            }
        }

        protected override void Dispose()
        {
            // Coroutines are stopped before the maps are cleared; the terrain subscription is
            // removed only if the manager still exists.
            foreach (var coroutine in recordCoroutines.Values)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }

            recordCoroutines.Clear();
            isCoroutinePaused.Clear();

            data.Clear();
            lastData.Clear();

            terrainService.OnServiceReady -= OnTerrainServiceReady;
            terrainService.TerrainManager?.UnsubscribeFromTerrainUpdates(HandleOnTerrainModified, HandleOnTerrainReset, HandleOnTerrainModificationsStopped);
        }

        protected override void WriteDefaultData()
        {
        }
    }
}
