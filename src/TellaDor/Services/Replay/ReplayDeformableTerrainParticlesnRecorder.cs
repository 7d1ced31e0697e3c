/*
 * Records terrain particle snapshots pushed by the deformable-terrain service. Its
 * Replay_ParticlesModify event stores the latest snapshot and raises a flag. The base recorder
 * then calls DoRecord, which writes that snapshot and clears the flag, so only the most recent
 * snapshot since the last write is kept.
 */
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayDeformableTerrainParticlesnRecorder : ReplayBaseRecorder
    {
        public override RecorderID ID => RecorderID.DEF_TERRAIN_PARTICLES;
        /// <summary>
        /// Optional injection: when it is absent, ShouldAddRecorder returns false, and Init and
        /// Dispose skip the event wiring.
        /// </summary>
        [InjectOptional]private IDeformableTerrainsOperationsService _deformableTerrainService;
        private ParticlesData _data;
        private bool _hasToRecord;

        protected override void WriteDefaultData()
        {
        }


        protected override void Init()
        {
            //subscribe
            if(_deformableTerrainService != null )
            {
                _deformableTerrainService.Replay_ParticlesModify += OnDeformableTerrainParticlesModified;
            }
            
            _data = new ParticlesData();
            // Empty arrays rather than null, so the forced first-frame write emits two zero counts
            // instead of failing on GetLength.
            _data.positionCorrector = new TransformDataCompressor.PositionTransformDataCorrector[0];
            _data.transformsData = new TransformDataCompressor.CompressedTransformsData[0];
        }

        protected override void DoRecord()
        {
            new ReplayDeformableTerrainParticlesData(_data).Write(Writer);
            _hasToRecord = false;
        }

        protected override bool HasToRecord()
        {
            return _hasToRecord || FirstFrame;
        }

        public override bool ShouldAddRecorder()
        {
            return _deformableTerrainService != null && ObjectUtil.IsNotNull(GetComponent<ReplayServicesDescriptor>());
        }

        public override void DefaultConfiguration()
        {
            // Sets the base recorder's Rate to 2 without calling base.DefaultConfiguration.
            Rate = 2;
        }

        protected override void Dispose()
        {
            if (_deformableTerrainService != null)
            {
                _deformableTerrainService.Replay_ParticlesModify -= OnDeformableTerrainParticlesModified;
            }
        }

        private void OnDeformableTerrainParticlesModified(object sender, ParticlesData data)
        {
            _data = data;
            _hasToRecord = true;
        }
    }
}
