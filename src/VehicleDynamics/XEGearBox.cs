/*
 * Models a gearbox with a three-position lever and a fractional gear index into a ratio table, one
 * for forward and one for reverse. Initialize counts the ratios, creates the AGX gear and dry
 * clutch, and sets neutral. It must run before the lever leaves neutral, because only then does
 * Update use gear. Each Update outside neutral takes the target ratio at the whole part of the
 * active index, moves that direction's ratio toward it by a fixed step, and sets the result on
 * gear. The shift methods move only the active direction's index, clamped to its table.
 */
using agxDriveTrain;
using UnityEngine;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics {
    public class XEGearBox : BaseVehicleComponent, IGearbox {
        /// <summary>
        /// F reads fGearRatios, R reads rGearRatios and N reads neither; GetAutomaticMode maps them
        /// to D, R and N.
        /// </summary>
        public enum LeverGears {
            R,
            N,
            F
        }

        // The gear indexes (fractional between two gears) and the ratios reached in each direction
        protected class GearState {
            /// <summary>
            /// The whole part picks the ratio, and progressive shifts build up the fractional part.
            /// It is kept apart from reverseGear, so each direction remembers its gear across lever
            /// changes.
            /// </summary>
            public float forwardGear;
            public float reverseGear;
            /// <summary>
            /// The ratio reached so far in each direction, kept while the lever is elsewhere, so
            /// going back to a direction resumes from this value and not from 0.
            /// </summary>
            public float forwardGearRatio;
            public float reverseGearRatio;
        }

        public LeverGears leverGear = LeverGears.N;
        [HideInInspector]
        public agxDriveTrain.Gear gear;
        [HideInInspector]
        public DryClutch clutch;
        /// <summary>
        /// The table's target ratio and the ratio actually set on gear; both read 0 in neutral,
        /// though _current keeps its ratios.
        /// </summary>
        public float desiredGearRatio;
        public float currentGearRatio;

        [SerializeField] protected float[] fGearRatios;
        [SerializeField] protected float[] rGearRatios;
        // Gear index change of a progressive shift
        [SerializeField] protected float progressiveGearStep = 0.1f;
        protected int numOfForwardGears;
        protected int numOfReverseGears;
        protected GearState _current = new GearState();
        /// <summary>
        /// The largest ratio change per Update, so a change takes several frames: from 0 to a ratio
        /// of 3.2 takes 7 frames (six steps of 0.5 reach 3.0, then one of 0.2).
        /// </summary>
        protected float gearRInc = 0.5f;
        protected float _avgGear;
        protected DriveTrainController _driveTrain;

        public float XEGear {
            get { return GetCurrentGear(); }
        }

        private void Awake() {
            _driveTrain = GetComponent<DriveTrainController>();
        }

        public virtual void Initialize() {
            numOfForwardGears = fGearRatios.Length;
            numOfReverseGears = rGearRatios.Length;
            InitializeGear();
            InitializeClutch();
            SetNMode();
        }

        protected virtual void InitializeGear() {
            gear = new agxDriveTrain.Gear();
        }

        protected void InitializeClutch() {
            clutch = new DryClutch();
        }

        protected virtual void Update() {
            if (leverGear != LeverGears.N) {
                desiredGearRatio = GetDesiredGearRatio();
                currentGearRatio = UpdateGearRatio(desiredGearRatio);
                gear.setGearRatio(currentGearRatio);
            } else {
                desiredGearRatio = currentGearRatio = 0;
            }
        }

        protected virtual float GetDesiredGearRatio() {
            if (leverGear == LeverGears.F) {
                // The cast truncates, so a forward index of 1.7 reads fGearRatios[1].
                return fGearRatios[(int)_current.forwardGear];
            }
            if (leverGear == LeverGears.R) {
                return rGearRatios[(int)_current.reverseGear];
            }
            return 0;
        }

        // Moves the ratio of the lever's direction toward the desired one by at most gearRInc
        protected virtual float UpdateGearRatio(float desiredGR) {
            if (leverGear == LeverGears.F) {
                _current.forwardGearRatio = Mathf.MoveTowards(_current.forwardGearRatio, desiredGR, gearRInc);
                return _current.forwardGearRatio;
            }
            if (leverGear == LeverGears.R) {
                _current.reverseGearRatio = Mathf.MoveTowards(_current.reverseGearRatio, desiredGR, gearRInc);
                return _current.reverseGearRatio;
            }
            return 0;
        }

        protected float ClampGear(float gearIndex, int numOfGears) {
            // Keeps the index between 0 and numOfGears - 1, so with 5 gears 4.3 + 1 stays at 4 and
            // the cast never reaches the table's length.
            return Mathf.Clamp(gearIndex, 0, numOfGears - 1);
        }

        public void SetFMode() {
            leverGear = LeverGears.F;
        }

        public void SetNMode() {
            leverGear = LeverGears.N;
        }

        public void SetRMode() {
            leverGear = LeverGears.R;
        }

        public virtual void GearUp() {
            ShiftGear(1);
        }

        public virtual void GearDown() {
            ShiftGear(-1);
        }

        public void ProgressiveGearUp() {
            // With the default step of 0.1, about ten calls pass one whole gear; the ratio changes
            // only once the index crosses a whole number.
            ShiftGear(progressiveGearStep);
        }

        public void ProgressiveGearDown() {
            ShiftGear(-progressiveGearStep);
        }

        void ShiftGear(float shift) {
            // In neutral a shift is ignored, so a gear can only be chosen after the lever is set.
            if (leverGear == LeverGears.F) {
                _current.forwardGear = ClampGear(_current.forwardGear + shift, numOfForwardGears);
            } else if (leverGear == LeverGears.R) {
                _current.reverseGear = ClampGear(_current.reverseGear + shift, numOfReverseGears);
            }
        }

        // The gear number: positive forward, negative in reverse, 0 in neutral
        protected virtual float GetCurrentGear() {
            return leverGear == LeverGears.R ? -Gear() : Gear();
        }

        protected virtual float GetReverseGearPercentage() {
            return 0;
        }

        protected virtual void SetAvgGear(float gearValue) {
        }

        // The engaged gear's number, forward or reverse; 0 in neutral
        public int Gear() {
            if (leverGear == LeverGears.F) {
                // Adds 1 so the first gear counts as 1 and 0 is left for neutral: an index of 2.6
                // gives 3.
                return (int)_current.forwardGear + 1;
            }
            if (leverGear == LeverGears.R) {
                return (int)_current.reverseGear + 1;
            }
            return 0;
        }

        void IGearbox.SetHandBrakeParking(int mode) {
        }

        public GearboxAutomaticGear GetAutomaticMode() {
            if (leverGear == LeverGears.F) {
                return GearboxAutomaticGear.D;
            }
            return leverGear == LeverGears.R ? GearboxAutomaticGear.R : GearboxAutomaticGear.N;
        }
    }
}
