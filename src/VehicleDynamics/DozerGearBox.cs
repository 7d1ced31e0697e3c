/*
 * Drives a dozer transmission whose ratio follows the base gearbox's desired ratio, multiplied by
 * turtleMod whenever the rabbit/turtle component reports rabbit mode off, and records gear
 * statistics. Initialize must run before Update, because Update reads the rabbit/turtle component
 * fetched there. GetCurrentGear feeds the running average gear and the counters that
 * GetReverseGearPercentage turns into a percentage.
 */
using UnityEngine;

namespace VehicleDynamics {
    public class DozerGearBox : XEGearBox {
        [SerializeField] float[] gears;
        int _gearCount;
        float _gearTotal;
        float lastGear;
        float _totalTime;
        float _reverseGearTimeOn;
        [SerializeField] float turtleMod = 1.5f;
        public IRabbitTurtleComponent _rabbitTurtleComponent;
        bool init;
        public override void Initialize() {
            numOfForwardGears = fGearRatios.Length;
            numOfReverseGears = rGearRatios.Length;
            InitializeGear();
            InitializeClutch();
            // The init flag limits SetNMode to the first Initialize call, so re-initializing keeps
            // the current lever position.
            if (!init) {
                SetNMode();
                init = true;
            }
            _rabbitTurtleComponent = GetComponent<IRabbitTurtleComponent>();
        }
        protected override void Update() {
            if (leverGear != LeverGears.N) {
                desiredGearRatio = GetDesiredGearRatio();
                if (!_rabbitTurtleComponent.IsRabbitModeActive) {
                    // Turtle mode scales the ratio: a desired ratio of 2.0 with turtleMod 1.5
                    // becomes 3.0.
                    desiredGearRatio *= turtleMod;
                }
                currentGearRatio = UpdateGearRatio(desiredGearRatio);
                gear.setGearRatio(currentGearRatio);
            } else {
                desiredGearRatio = currentGearRatio = 0;
            }
        }
        protected override float UpdateGearRatio(float desiredGR) {
            float newGearRatio = 0;
            if (leverGear == LeverGears.F) {
                _current.forwardGearRatio = desiredGR;
                newGearRatio  = _current.forwardGearRatio;
            } else if (leverGear == LeverGears.R) {
                _current.reverseGearRatio = desiredGR;
                newGearRatio = _current.reverseGearRatio;
            }
            return newGearRatio;
        }

        protected override float GetCurrentGear() {
            float currentGear = 0;
            if (_driveTrain.IsWorking()) {
                _totalTime ++;
            }
            if (leverGear == LeverGears.R) {
                // The int cast truncates a fractional gear, so a forwardGear of 2.7 reads
                // gears[2].
                currentGear = gears[(int)_current.reverseGear];
                if (_driveTrain.IsWorking()) {
                    _reverseGearTimeOn ++;
                }
            } else if (leverGear == LeverGears.F) {
                currentGear = gears[(int)_current.forwardGear];
            }

            // A sample is taken only when the gear value changes, so the average weights each
            // shift equally rather than time spent: gears 1 then 3 average 2.
            if (_driveTrain.IsWorking() && lastGear != currentGear) {
                SetAvgGear(currentGear);
            }
            lastGear = currentGear;
            return currentGear;
        }

        protected override float GetReverseGearPercentage() {
            if (_totalTime == 0) {
                return 0;
            }
            // Both counters advance once per call while the drivetrain works, so 30 reverse calls
            // out of 120 gives 25.
            return _reverseGearTimeOn / _totalTime * 100;
        }

        protected override void SetAvgGear(float gear) {
            _gearTotal +=gear;
            _gearCount ++;
            _avgGear = _gearTotal / _gearCount;
        }
    }
}
