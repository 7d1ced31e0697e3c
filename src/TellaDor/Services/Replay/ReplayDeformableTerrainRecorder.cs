/*
 * Records deformable terrain changes reported by the optional terrain service's
 * TileModifiedTerrain event. The handler keeps at most one pending tile, overwriting its
 * compressed vertices on each event, and flags that a frame is due. DoRecord writes the pending
 * list as one frame and clears it. The recorder is added only when the service is bound and the
 * object has a ReplayServicesDescriptor. Dispose unsubscribes before the stream is closed.
 */
using System.Collections.Generic;
using TellaDor.Common;
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Replay.DataTypes;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayDeformableTerrainRecorder : ReplayBaseRecorder
    {

        [Inject(Optional = true)]
        private IDeformableTerrainsOperationsService _deformableMeshesOperationsService;

        private ReplayDeformableTerrainData _data;
        private ReplayDeformableTerrainData _currentData;

        /// <summary>
        /// Pending tiles since the last write; the handler keeps this at zero or one entry.
        /// </summary>
        private List<ReplayDeformableTerrainData> _currentStatus = new List<ReplayDeformableTerrainData>();
        private bool _hasToRecord = false;

        public override RecorderID ID
        {
            get { return RecorderID.DEFORMABLEMESH; }
        }

        protected override void WriteDefaultData()
        {

        }

        protected override void Init()
        {
            if (_deformableMeshesOperationsService != null)
                _deformableMeshesOperationsService.TileModifiedTerrain += DeformableMeshesOperationsServiceOnTileModified;
        }

        protected override void DoRecord()
        {
            // On the first frame with nothing pending, an empty list is written.
            new ReplayMultipleDeformableTerrainData(_currentStatus).Write(Writer);
            _hasToRecord = false;
            _currentStatus.Clear();
        }

        protected override bool HasToRecord()
        {
            return _hasToRecord || FirstFrame;
        }

        public override bool ShouldAddRecorder()
        {
            return _deformableMeshesOperationsService != null && GetComponent<ReplayServicesDescriptor>().IsNotNull();
        }

        public override void DefaultConfiguration()
        {
            // Does not call the base method, so the memory reservation stays 0 and InitWriter
            // starts an empty stream that grows as it is written.
            Rate = 2;
        }

        protected override void Dispose()
        {
            if (_deformableMeshesOperationsService != null)
                _deformableMeshesOperationsService.TileModifiedTerrain -=
                    DeformableMeshesOperationsServiceOnTileModified;

            // Runs from OnDestroy, before OnDispose subscribers are notified and the stream is
            // closed.
            if (_currentStatus != null)
                _currentStatus.Clear();
            _currentStatus = null;
        }

        private void DeformableMeshesOperationsServiceOnTileModified(object sender,
            DeformableTerrainService.TileModifiedEventArgs args)
        {
            ReplayDeformableTerrainData data = null;
            if(_currentStatus.Count > 0)
                data = _currentStatus[0];

            // Several events between writes collapse into one entry holding only the latest data:
            // three events give one tile with the third event's vertices.
            if (data != null)
            {
                data.VertexesCompressed = args.VertexesCompressed;

            }
            else
            {
                _currentStatus.Add(new ReplayDeformableTerrainData(args.VertexesCompressed));
            }

            _hasToRecord = true;
        }
    }
}
