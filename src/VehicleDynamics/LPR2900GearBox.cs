/*
 * Drives a low-profile loader gearbox through a lever. SECOND, THIRD and FOURTH cast straight to
 * the matching Gears value and engage it. MANUAL lets Update shift automatically between FIRST and
 * the preselected gear, capped at THIRD, by comparing rmpsReference with per-gear RPM thresholds.
 * SetCurrentGear passes the enum value itself to the AGX gearbox as its index, and optional UI
 * texts show the current, desired and lever gears.
 */
using agx;
using UnityEngine;
using VehicleDynamics.Common.Interfaces;
using UnityEngine.UI;
using AGXUnity;

namespace VehicleDynamics {
    public class LPR2900GearBox : LowProfileGearBox {
        public enum LeverGears {
            MANUAL = 0,
            SECOND = 2,
            THIRD = 3,
            FOURTH = 4
        }

        [SerializeField] Text textCurrentGear;
        [SerializeField] Text textDesireGear;
        [SerializeField] Text textLeverGear;

        bool allowAutoGearUp = true;
        [HideInInspector]
        public LeverGears currentGearLeverGear;
        [HideInInspector]
        public LowProfileGearBox.Gears currentDesiredGear;

        bool allowAutoGearDown;

        public override void Initialize() {
            base.Initialize();
            // currentGear starts at NEUTRAL, so entering MANUAL here moves it to FIRST.
            LeverGearChanged(LeverGears.MANUAL);
            DesiredGearChanged(Gears.THIRD);
        }

        public void LeverGearChanged(LeverGears leverGear) {
            currentGearLeverGear = leverGear;
            if (currentGearLeverGear != LPR2900GearBox.LeverGears.MANUAL) {
                // This relies on the two enums sharing values, e.g. FOURTH (4) selects
                // Gears.FOURTH, which is above the automatic cap of THIRD.
                SetCurrentGear((LowProfileGearBox.Gears)currentGearLeverGear);
            } else {
                if (currentGear == LowProfileGearBox.Gears.NEUTRAL || currentGear == Gears.NEUTRAL) {
                    SetCurrentGear(Gears.FIRST);
                }
            }
        }

        void DesiredGearChanged(LowProfileGearBox.Gears desireGear) {
            print("desired " + desireGear.ToString() + " currentDesiredGear " + currentDesiredGear.ToString());
            currentDesiredGear = desireGear;
        }

        public void DesiredGearUp() {
            if (currentDesiredGear < Gears.THIRD) {
                currentDesiredGear = currentDesiredGear + 1;
                DesiredGearChanged(currentDesiredGear);
            }
        }

        public void DesiredGearDown() {
            if (currentDesiredGear > Gears.FIRST) {
                currentDesiredGear = currentDesiredGear - 1;
                DesiredGearChanged(currentDesiredGear);
            }
        }

        public void AutoGearUp() {
            if (currentGear < Gears.THIRD) {
                currentGear = currentGear + 1;
                SetCurrentGear(currentGear);
            }
        }

        public void AutoGearDown() {
            if (currentGear > Gears.FIRST) {
                currentGear = currentGear - 1;
                SetCurrentGear(currentGear);
            }
        }

        void Update() {
            UpdateInfo();
            if (currentGearLeverGear == LPR2900GearBox.LeverGears.MANUAL) {
                UpdateGearToDesiredGear();
            }
        }

        void UpdateGearToDesiredGear() {
            if (currentGear >= Gears.FIRST) {
                // Upshifts are disarmed after shifting and rearm as soon as rmpsReference drops
                // below the new gear's top threshold; no timers are involved.
                if (allowAutoGearUp && currentGear < currentDesiredGear && rmpsReference > rpmsTopRatios[(int)currentGear]) {
                    AutoGearUp();
                    allowAutoGearUp = false;
                }
                // Downshifts happen only while above the desired gear, start disarmed, and stay
                // disarmed until RPM climbs back over the bottom threshold.
                if (allowAutoGearDown && currentGear > currentDesiredGear && rmpsReference < rpmsBottonRatios[(int)currentGear]) {
                    AutoGearDown();
                    allowAutoGearDown = false;
                }
                // The thresholds are indexed by (int)currentGear, so each array needs an entry for
                // every reachable gear, including FOURTH when MANUAL is selected from that lever
                // position.
                if (rmpsReference < rpmsTopRatios[(int)currentGear]) {
                    allowAutoGearUp = true;
                }
                if (rmpsReference > rpmsBottonRatios[(int)currentGear]) {
                    allowAutoGearDown = true;
                }
            }
        }

        void UpdateInfo() {
            // Only the first text is checked for null, so the other two must be assigned whenever
            // it is.
            if (textCurrentGear != null) {
                textCurrentGear.text = "Current gear: " + currentGear.ToString();
                textDesireGear.text = "Desire gear: " + currentDesiredGear.ToString();
                textLeverGear.text = "Lever gear: " + currentGearLeverGear.ToString();
            }
        }


        void SetCurrentGear (Gears gear) {
            currentGear = gear;
            ClucthPressed();
            AGXgearBox.setGear((int)currentGear);
            ClucthReleased();
        }
    }
}
