/*
 * Records the dumper bucket transform as a ReplayTransformData snapshot whenever the bucket has
 * moved, sits at the world origin, or on the first frame. The bucket player applies only the
 * rotation from these records.
 */
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayDumperBucketRotationRecorder : ReplayBaseRecorder
    {
        private Transform bucketTransform;
        private ReplayTransformData data;

        public override RecorderID ID => RecorderID.DUMPER_BUCKET_TRANSFORM;

        protected override void WriteDefaultData()
        {
            //This does not have any default data
        }

        protected override void Init()
        {
            bucketTransform = GetComponent<DumperVPPDescriptor>().BucketTransform;
            data = new ReplayTransformData(bucketTransform);
        }

        protected override void Dispose()
        {
            base.Dispose();
        }

        protected override void DoRecord()
        {
            data = new ReplayTransformData(bucketTransform);
            data.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            // While the bucket sits at the origin, a record is written every tick, not only when
            // it moves.
            return ReplayUtils.HasMoved(bucketTransform) || IsAtZero() || FirstFrame;
        }

        private bool IsAtZero() 
        {
            // Anything within 0.00001 units of the origin counts as at zero.
            return Vector3.Distance(Vector3.zero, bucketTransform.position) < 0.00001f;
        }

        public override bool ShouldAddRecorder()
        {
            // Relies on Unity's component-to-bool conversion, which is true when a
            // DumperVPPDescriptor is attached.
            return GetComponent<DumperVPPDescriptor>();
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();

            MemoryReservationInKiloBytes = 6000;

            // Vehicles with the traffic graphics descriptor get Rate 7 and a 2000 KB reservation
            // instead of 6000 KB.
            if (ObjectUtil.IsNotNull(GetComponent<JALTALORTrafficVehicleGraphicsDescriptor>()))
            {
                Rate = 7;
                MemoryReservationInKiloBytes = 2000;
            }
        }
    }
}
