/*
 * Records the TurningCoef float of a vehicle Animator. A frame is written on the first call and
 * whenever MathUtils.AreEquals says the live value no longer matches the last written one. The
 * recorder is added only where a JALTALORTrafficVehicleGraphicsDescriptor exists and the object
 * name contains "Cyclist" or "Vespa" but not "Crossing". Rate is 8.
 */
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayCyclistAnimationRecorder : ReplayBaseRecorder
    {
        private JALTALORTrafficVehicleGraphicsDescriptor descriptor;
        private ReplayFloatData currentStatus;

        public override RecorderID ID
        {
            get { return RecorderID.CYCLIST_ANIMATION; }
        }

        protected override void Init()
        {
            descriptor = GetComponent<JALTALORTrafficVehicleGraphicsDescriptor>();
            AnimatorUtils.InitAnimatorWithoutWarnings(descriptor.VehicleAnimator);
            // Seeds the comparison value so HasToRecord has something to compare on its first
            // call.
            currentStatus = GetAnimatorStatus();
        }

        protected override void WriteDefaultData()
        {
        }

        protected override void DoRecord()
        {
            currentStatus = GetAnimatorStatus();
            currentStatus.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            // currentStatus changes only in DoRecord, so the live value is always compared with
            // the last written one, not the previous tick.
            return !MathUtils.AreEquals(currentStatus.Value, GetAnimatorValue()) || FirstFrame;
        }

        public override bool ShouldAddRecorder()
        {
            if (GetComponent<JALTALORTrafficVehicleGraphicsDescriptor>().IsNull())
                return false;
            // The name check is case-sensitive: "Cyclist_01" passes, "CyclistCrossing" fails, and
            // "cyclist" fails.
            return (gameObject.name.Contains("Cyclist") || gameObject.name.Contains("Vespa")) &&
                   !gameObject.name.Contains("Crossing");
        }

        private ReplayFloatData GetAnimatorStatus()
        {
            return new ReplayFloatData(GetAnimatorValue());
        }

        private float GetAnimatorValue()
        {
            // With no Animator the value is 0, which is what gets recorded.
            if (!descriptor.VehicleAnimator.IsNull())
                return descriptor.VehicleAnimator.GetFloat(ReplayCyclistUtils.TurningCoefId);
            else
                return 0f;
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            Rate = 8;
        }
    }
}
