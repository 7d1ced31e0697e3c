/*
 * Runs an automatic dumper gearbox on top of DumperGearBox. Lever positions pick fixed gears, and
 * in D the gear climbs from 1 toward the desired gear and falls back on engine-RPM thresholds.
 * currentGear is -1 for reverse, 0 for neutral or park and 1 to 7 forward. Each frame, Update
 * keeps the clutch manual and fully engaged, sets its torque capacity from slope, throttle and
 * speed, and drops to the desired gear once RPM allows.
 */
using UnityEngine;
using agxDriveTrain;

namespace VehicleDynamics {
    public class Dumper775GearBox : DumperGearBox {
        public float[] cluthTorqueModifier;
        int minDesiredGear = 3;
        int minGear = 1;
        int maxGear = 7;
        bool allowAutoGearUp = true;
        bool allowAutoGearDown;


        public override void Initialize() {
            base.Initialize();
            // Starts in park, which sets gear 0 and applies the parking brake, with gear 3
            // preselected.
            SetAutomaticMode(GearboxAutomaticGear.P);
            DesiredGearChanged(minDesiredGear);
        }

        public override void ShiftSecuencialGear(int shift) {
            if (shift == 1) {
                print("ShiftSecuencialGear UP");
                DesiredGearUp();
            } else if (shift == -1) {
                print("ShiftSecuencialGear DOWN");
                DesiredGearDown();
            }
        }

        public override void SetAutomaticMode (GearboxAutomaticGear mode) {
            if (_isBlocked) {
                return;
            }
            LeverGearChanged(mode);
        }

        public void LeverGearChanged(GearboxAutomaticGear leverGear) {
            currentGearLeverGear = leverGear;
            if (currentGearLeverGear == GearboxAutomaticGear.D) {
                // D forces first gear only from gear 0; a reverse or forward gear that is already
                // engaged is kept.
                if (currentGear == 0) {
                    SetCurrentGear(1);
                }
            }  else {
                if (currentGearLeverGear == GearboxAutomaticGear.R) {
                    SetCurrentGear(-1);
                } else if (currentGearLeverGear == GearboxAutomaticGear.N) {
                    SetCurrentGear(0);
                } else if (currentGearLeverGear == GearboxAutomaticGear.P) {
                    SetCurrentGear(0);
                } else if (currentGearLeverGear ==GearboxAutomaticGear.D1) {
                    SetCurrentGear(1);
                } else if (currentGearLeverGear == GearboxAutomaticGear.D2) {
                    SetCurrentGear(2);
                }
            }
            // The parking brake is applied only in P and released for every other lever position.
            dumperBrakes.SetParkingBrake(currentGearLeverGear == GearboxAutomaticGear.P);
        }

        void DesiredGearChanged (int desireGear) {
            currentDesiredGear = desireGear;
        }

        public void DesiredGearUp() {
            if (currentDesiredGear < maxGear) {
                currentDesiredGear ++;
                DesiredGearChanged(currentDesiredGear);
            }
        }

        public void DesiredGearDown() {
            if (currentDesiredGear > minDesiredGear) {
                currentDesiredGear --;
                DesiredGearChanged(currentDesiredGear);
            }
        }

        public void AutoGearUp() {
            if (currentGear < maxGear) {
                currentGear ++;
                SetCurrentGear(currentGear);
            }
        }

        public void AutoGearDown() {
            if (currentGear > minGear) {
                currentGear --;
                SetCurrentGear(currentGear);
            }
        }

        void Update() {
            if (currentGearLeverGear == GearboxAutomaticGear.D) {
                UpdateGearToDesiredGear();
            }
            AGXDryClutch.setManualMode(true);
            AGXDryClutch.setFraction(1);
            UpdateTorqueCapacity();

            if (currentGear > currentDesiredGear) {
                // This runs in every lever mode: if the desired gear was lowered below the current
                // one, e.g. from 5 to 3, the box jumps straight to 3 once RPM falls below gear 5's
                // top threshold.
                if (GetCustomRPMs() < rpmsTopRatios[currentGear]) {
                    SetCurrentGear(currentDesiredGear);
                }
            }
        }

        void UpdateTorqueCapacity () {
            float inclinationPercent = dumperDriveTrain.GetInclinationPercent();
            float torqueCapacity = defaultTorqueCapacty;
            if (inclinationPercent > 0.1f && currentGear >= 0) {
                // On an inclination above 0.1, capacity scales per gear, so a modifier of 0.8
                // gives 980. The array is indexed by currentGear, so it needs an entry for each
                // gear from 0 to 7.
                torqueCapacity = cluthTorqueModifier[currentGear] * defaultTorqueCapacty;
            }
            if (torqueCapacity < 0) {
                torqueCapacity = 0;
            }
            // Throttle above 0.01 at a speed below 25 restores the full 1225 and overrides any
            // slope reduction.
            if (dumperDriveTrain.NormalizedThrotle > .01f && dumperDriveTrain.GetCurrentSpeed() < 25) {
                torqueCapacity = defaultTorqueCapacty;
            }
            AGXDryClutch.setTorqueCapacity(torqueCapacity);
        }

        void AllowGearUp() {
            allowAutoGearUp = true;
        }

        void UpdateGearToDesiredGear () {
            if (currentGear >= minGear) {
                // After an upshift, further upshifts wait 3 s unless RPM already sits below the
                // new gear's top threshold, which rearms them at once further down.
                if (allowAutoGearUp && currentGear < currentDesiredGear && GetCustomRPMs() > rpmsTopRatios[currentGear]) {
                    AutoGearUp();
                    allowAutoGearUp = false;
                    // Invoke calls by method name, so renaming AllowGearUp or CheckAllowGearBox
                    // silently stops the rearming.
                    Invoke("AllowGearUp", 3);
                }

                // Downshifts ignore the desired gear and start disabled, so the first one needs
                // RPM to have risen above the bottom threshold once.
                if (allowAutoGearDown && GetCustomRPMs() < rpmsBottonRatios[currentGear]) {
                    AutoGearDown();
                    allowAutoGearDown = false;
                    Invoke("CheckAllowGearBox", 2);
                }

                if (GetCustomRPMs() < rpmsTopRatios[currentGear]) {
                    allowAutoGearUp = true;
                }
                if (GetCustomRPMs() > rpmsBottonRatios[currentGear]) {
                    allowAutoGearDown = true;
                }
            }
        }

        void CheckAllowGearBox() {
            print("checkallow");
            allowAutoGearDown = true;
        }

        void SetCurrentGear (int gear) {
            currentGear = gear;
            ClucthPressed();
            // The AGX gear index is currentGear plus one: reverse -1 becomes 0, gear 0 becomes 1
            // and gear 3 becomes 4.
            AGXgearBox.setGear(currentGear + 1);
            ClucthReleased();
        }
    }
}
