/*
 * Records the world transform of a camera pivot's first child. It writes a frame on the first
 * recorded call and whenever ReplayUtils.HasMoved reports movement. The recorder is added only to
 * objects with a CameraPivotDescritor, and it reserves 2500 KB, i.e. an initial capacity of
 * 2,500,000 bytes.
 */
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace TellaDor.Services.Replay
{
    public class ReplayCameraPivotRecorder : ReplayBaseRecorder
    {
        private GameObject child;
        private ReplayTransformData data;

        public override RecorderID ID
        {
            get { return RecorderID.CAMERAPIVOT; }
        }

        protected override void Init()
        {
            data = new ReplayTransformData();
            child = transform.GetChild(0).gameObject;
        }

        protected override void WriteDefaultData()
        {
        }

        protected override void DoRecord()
        {
            // Takes a new snapshot of the child on every written frame. ReplayCameraPivotPlayer
            // reads it back as one ReplayTransformData.
            data = new ReplayTransformData(child.transform);
            data.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            // FirstFrame guarantees a starting pose even if the pivot never moves.
            return ReplayUtils.HasMoved(child.transform) || FirstFrame;
        }

        public override bool ShouldAddRecorder()
        {
            return GetComponent<CameraPivotDescritor>().IsNotNull();
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            MemoryReservationInKiloBytes = 2500;
        }
    }
}
