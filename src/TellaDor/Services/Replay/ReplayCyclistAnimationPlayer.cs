/*
 * Replays a cyclist's turning by setting the recorded float on the vehicle Animator's TurningCoef
 * parameter. It disables the Animator on pause and re-enables it on unpause. Every method returns
 * early when the descriptor or its Animator is missing.
 */
using System.IO;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;


namespace TellaDor.Services.Replay
{
    public class ReplayCyclistAnimationPlayer : ReplayBasePlayer<ReplayFloatData>
    {
        private JALTALORTrafficVehicleGraphicsDescriptor descriptor;

        public override void InitPlayer()
        {
            descriptor = GetComponent<JALTALORTrafficVehicleGraphicsDescriptor>();
            AnimatorUtils.InitAnimatorWithoutWarnings(descriptor.VehicleAnimator);
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
        }

        public override void Play(int index)
        {
            if (descriptor == null || descriptor.VehicleAnimator == null)
                return;

            var turningCoef = RecordData.Get(index);
            // Uses the same parameter hash as the recorder, from ReplayCyclistUtils.
            descriptor.VehicleAnimator.SetFloat(ReplayCyclistUtils.TurningCoefId, turningCoef.Value);
        }

        public override void Pause()
        {
            if (descriptor == null || descriptor.VehicleAnimator == null)
                return;
            // Disabling the Animator freezes the current pose until Unpause.
            descriptor.VehicleAnimator.enabled = false;
        }

        public override void Unpause()
        {
            if (descriptor == null || descriptor.VehicleAnimator == null)
                return;
            descriptor.VehicleAnimator.enabled = true;
        }
    }
}
