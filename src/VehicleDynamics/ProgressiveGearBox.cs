using agxDriveTrain;
using UnityEngine;

namespace VehicleDynamics {
    public class ProgressiveGearBox : XEGearBox {
        // Caps the gearbox shift to avoid sudden movements
        [SerializeField][Range(0,1)] protected float maxGearRInc = 0.5f;
        [SerializeField][Range(0,1)] protected float minGearRInc = 0.1f;

        // Used if we need to block the gear ratio shifting
        public bool isGearRatioBlocked;

        // Applies the desired forward/reverse gear ratio unless in neutral or blocked
        protected override void Update() {
            // When blocked or in neutral, the fields are zeroed but the AGX gear keeps its last
            // ratio.
            if (leverGear != LeverGears.N && !isGearRatioBlocked) {
                desiredGearRatio = GetDesiredGearRatio();
                
                currentGearRatio = UpdateGearRatio(desiredGearRatio);
                gear.setGearRatio(currentGearRatio);
            } else {
                desiredGearRatio = currentGearRatio = 0;
            }
        }
        // Adapts the gearbox shift increment to the distance to the target gear ratio
        protected virtual void CalculateDesiredGearInc(float desiredGear, bool isForward) {
            // Uses the gaps between the first two and the last two forward ratios as the input
            // range, so at least two forward ratios are needed.
            float first = fGearRatios[0] - fGearRatios[1];
            float last = fGearRatios[fGearRatios.Length -2] - fGearRatios[fGearRatios.Length -1];

            // Measured against the live AGX ratio, not the stored target. Reverse targets still
            // use the forward gaps as the range.
            float interval = Mathf.Abs((isForward ? fGearRatios[(int)desiredGear] : rGearRatios[(int)desiredGear]) -  (float)gear.getGearRatio());

            if (interval != 0) {    
                // The increment never falls below minGearRInc.
                gearRInc = Mathf.Max(MathUtils.Scale(interval, last, first, minGearRInc, maxGearRInc),minGearRInc);
            } else {
                gearRInc = maxGearRInc;
            }
        }
        // Limits the downshift to the first gear
        public override void GearDown() {
            if (leverGear == LeverGears.R) {
                // The increment is computed from the clamped target before the gear index moves,
                // so both use the same value.
                CalculateDesiredGearInc(ClampGear(_current.reverseGear - 1 ,numOfReverseGears), false);
                _current.reverseGear = ClampGear(_current.reverseGear - 1, numOfReverseGears);
            } else if (leverGear == LeverGears.F) {
                CalculateDesiredGearInc(ClampGear(_current.forwardGear - 1 ,numOfForwardGears), true);
                _current.forwardGear = ClampGear(_current.forwardGear - 1, numOfForwardGears);
            }
        }
        // Limits the upshift to the last gear
        public override void GearUp() {
            if (leverGear == LeverGears.R) {
                CalculateDesiredGearInc(ClampGear(_current.reverseGear + 1 ,numOfReverseGears), false);
                _current.reverseGear = ClampGear(_current.reverseGear + 1, numOfReverseGears);
            } else if (leverGear == LeverGears.F) {
                CalculateDesiredGearInc(ClampGear(_current.forwardGear + 1 ,numOfForwardGears), true);
                _current.forwardGear = ClampGear(_current.forwardGear + 1, numOfForwardGears);
            }
        }
    }
}
