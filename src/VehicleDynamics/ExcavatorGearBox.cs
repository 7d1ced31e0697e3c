/*
 * Sets an AGX Gear ratio from a wheel value between 0 and 1, splitting the ratio range at its
 * midpoint. Turtle mode maps the wheel onto maxGearRatio down to middleGearRatio, and rabbit mode
 * maps it onto middleGearRatio down to minGearRatio. Initialize computes the midpoint, applies
 * wheel 0 and then selects turtle mode.
 */
using UnityEngine;
using agxDriveTrain;
using VehicleDynamics.Common.Interfaces;
using VehicleDynamics;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics {
    public class ExcavatorGearBox : BaseVehicleComponent, IGearboxExcavator {
        [HideInInspector]
        public Gear AGXgear;

        public float minGearRatio;
        public float maxGearRatio;
        float middleGearRatio;
        bool isTurtleModeActive;
        bool isHareModeActive;
        public float gearWheelValue;

        public float gearRatio;
        [SerializeField] float currentRPMS;

        public virtual void Initialize() {
            // The midpoint of the range, e.g. a min of 2 and a max of 10 give 6.
            middleGearRatio = minGearRatio + (maxGearRatio - minGearRatio) * 0.5f;
            InitializeGear();
            ActiveTurtleMode();
            print("Excavator gearbox intialized");
        }

        void InitializeGear() {
            AGXgear = new Gear();
            // This runs before ActiveTurtleMode while neither mode is set, so the first ratio
            // applied is minGearRatio.
            SetGearWheelValue(0);
        }

        float GetCurrenGearRatio(float value) {
            gearWheelValue = value;
            float currentGearRatio = minGearRatio;
            if (isTurtleModeActive) {
                currentGearRatio = MathUtils.Scale(gearWheelValue , 0, 1, maxGearRatio, middleGearRatio);
            } else if (isHareModeActive) {
                currentGearRatio = MathUtils.Scale(gearWheelValue , 0, 1, middleGearRatio, minGearRatio);
            }
            return currentGearRatio;
        }

        /// <summary>
        /// Switching mode does not reapply the ratio; the change takes effect on the next
        /// SetGearWheelValue call.
        /// </summary>
        public void ActiveRabbitMode() {
            isHareModeActive = true;
            isTurtleModeActive = false;
        }

        public void ActiveTurtleMode() {
            isHareModeActive = false;
            isTurtleModeActive = true;
        }

        public bool IsTurtleModeActive() {
            return isTurtleModeActive;
        }

        public bool IsRabbitModeActive() {
            return isHareModeActive;
        }

        public void SetGearWheelValue(float nValue) {
            gearRatio = GetCurrenGearRatio(nValue);
            AGXgear.setGearRatio(gearRatio);
        }
    }
}
