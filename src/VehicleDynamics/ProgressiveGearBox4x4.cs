/*
 * Extends ProgressiveGearBox with a 2WD and a 4WD ratio set, plus SetMode to switch between them.
 * InitializeGear rebuilds both sets from the ratio arrays, replacing whatever was serialized in
 * twoWDRatios and fourWDRatios, and selects 2WD. Both the desired ratio and the shift increment
 * are then read from the active set.
 */
using agxDriveTrain;
using UnityEngine;

namespace VehicleDynamics {
    [System.Serializable]
    public class GearSet {
        public float[] forwardRatios;
        public float[] reverseRatios;
    }
    public class ProgressiveGearBox4x4 : ProgressiveGearBox {
        [SerializeField] protected float[] fGearRatios4x4;
        [SerializeField] protected float[] rGearRatios4x4;
        [SerializeField] GearSet twoWDRatios;
        [SerializeField] GearSet fourWDRatios;
        GearSet activeSet;
        // Builds the 2WD and 4WD ratio sets
        protected override void InitializeGear() {
            base.InitializeGear();
            // The sets hold references to the arrays, not copies, so later changes to fGearRatios
            // show up in the 2WD set.
            twoWDRatios = new GearSet(){
                forwardRatios = fGearRatios,
                reverseRatios = rGearRatios
            };
            fourWDRatios = new GearSet(){
                forwardRatios = fGearRatios4x4,
                reverseRatios = rGearRatios4x4
            };

            activeSet = twoWDRatios; // Default mode is 2WD 
        }
        // Used to set the active ratios
        public void SetMode(bool is4x4) {
            // The new set takes effect on the next Update, through GetDesiredGearRatio.
            activeSet = is4x4 ? fourWDRatios : twoWDRatios;
        }
        // Normalizes the gearbox speed and maps it to the active ratio set
        protected override float GetDesiredGearRatio() {
            int gear;
            if (leverGear == LeverGears.F) {
                gear = Mathf.FloorToInt(_current.forwardGear);
                // The 4WD arrays use the same gear counts, so they need at least numOfForwardGears
                // and numOfReverseGears entries.
                if (gear < numOfForwardGears - 1) {
                    // Fractional gears blend neighbouring ratios: a forwardGear of 1.25 scales the
                    // fraction 0.25 between ratios[1] and ratios[2].
                    return MathUtils.Scale(_current.forwardGear % 1, 0, 1, activeSet.forwardRatios[gear], activeSet.forwardRatios[gear + 1]);
                }
                return activeSet.forwardRatios[numOfForwardGears - 1];
            }
            if (leverGear == LeverGears.R) {
                gear = Mathf.FloorToInt(_current.reverseGear);
                if (gear < numOfReverseGears - 1) {
                    return MathUtils.Scale(_current.reverseGear % 1, 0, 1, activeSet.reverseRatios[gear], activeSet.reverseRatios[gear + 1]);
                }
                return activeSet.reverseRatios[numOfReverseGears - 1];
            }
            return 0;
        }
        // Computes the shift increment from the active ratio set
        protected override void CalculateDesiredGearInc(float desiredGear, bool isForward)
        {
            float[] activegearRatios = isForward ? activeSet.forwardRatios : activeSet.reverseRatios;
            // Unlike the base class, the spacing comes from the array for the current direction,
            // which needs at least two ratios.
            float first = activegearRatios[0] - activegearRatios[1];
            float last = activegearRatios[activegearRatios.Length -2] - activegearRatios[activegearRatios.Length -1];
            float interval = Mathf.Abs(activegearRatios[(int)desiredGear] -  (float)gear.getGearRatio());

            if (interval != 0) {    
                gearRInc = Mathf.Max(MathUtils.Scale(interval, last, first, minGearRInc, maxGearRInc),minGearRInc);
            } else {
                gearRInc = maxGearRInc;
            }
        }
    }
}
