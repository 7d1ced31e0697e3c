/*
 * Base low-profile gearbox meeting IGearboxExtended, with a signed Gears enum: negative values are
 * reverse, 0 is neutral and positive values are forward. Initialize builds an AGX GearBox from
 * gearRatios and a DryClutch set to auto-lock and starting locked. Automatic mode is only an index
 * into automaticGears, so SetAutomaticMode and ShiftAutomaticMode move it without changing
 * currentGear, and SetBlocked stops both. Several interface members return constant values.
 */
using agxDriveTrain;
using System.Collections.Generic;
using UnityEngine;
using VehicleDynamics.Common.Interfaces;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics {
    public class LowProfileGearBox : VehicleDynamics.ComponentBasedModel.BaseVehicleComponent, IGearboxExtended {
        public enum Gears {
            FIFTH_REVERSE = -5,
            FOURTH_REVERSE = -4,
            THIRD_REVERSE = -3,
            SECOND_REVERSE = -2,
            FIRST_REVERSE = -1,
            NEUTRAL = 0,
            FIRST = 1,
            SECOND = 2,
            THIRD = 3,
            FOURTH = 4,
            FIFTH = 5
        }
        [HideInInspector]
        public Gears currentGear;
        public bool isAutomatic = false;

        [SerializeField] int automaticGearsIndex;
        [SerializeField] List<GearboxAutomaticGear> automaticGears;


        [SerializeField] int m_forwardGearCount;
        [SerializeField] int m_reverseGearCount;

        bool _isBlocked = false;
        [HideInInspector]
        public GearBox AGXgearBox;

        [HideInInspector]
        public DryClutch AGXDryClutch;

        [SerializeField] protected double[] gearRatios;
        [SerializeField] protected double[] rpmsTopRatios;
        [SerializeField] protected double[] rpmsBottonRatios;
        [HideInInspector]
        public double rmpsReference;

        public bool IsBlocked { get { return _isBlocked; } }
        /// <summary>
        /// Always NEUTRAL, i.e. 0, whatever gear is engaged.
        /// </summary>
        public int PreselectedGear => (int)Gears.NEUTRAL;
        public float XEGear => 0;

        public int ForwardGearCount {
            get {
                return m_forwardGearCount;
            }
            set {
                m_forwardGearCount = value;
            }
        }

        public int ReverseGearCount {
            get {
                return m_reverseGearCount;
            }
            set {
                m_reverseGearCount = value;
            }
        }
        public int Gear () {
            // Returns the enum value as an int, e.g. FIRST_REVERSE gives -1.
            return (int)currentGear;
        }

        public GearboxAutomaticGear GetAutomaticMode () {
            return automaticGears[automaticGearsIndex];
        }

        public bool IsAutomatic() {
            return isAutomatic;
        }

        public bool IsManual() {
            return !isAutomatic;
        }

        public bool IsShifting() {
            return false;
        }

        public bool IsTemporalMode {
            get { return false; }
        }

        public bool AutomaticGearUpRequiresThrottle { get; set; }

        public float AVGGear
        {
            get {return 0;}
        }
        
        public float RGearTimePerc
        {
            get {return 0;}
        }

        public void SetAutomaticMode(int mode) {
        }

        public void SetAutomaticMode(GearboxAutomaticGear _mode) {
            if (_isBlocked) {
                return;
            }
            // IndexOf gives -1 for a mode missing from automaticGears, and GetAutomaticMode then
            // cannot index the list.
            automaticGearsIndex = automaticGears.IndexOf(_mode);
        }

        public void ShiftSecuencialGear (int shift) {
        }

        void IGearbox.SetHandBrakeParking(int mode) {
        }

        public void SetBlocked (bool isBlocked) {
            _isBlocked = isBlocked;
        }

        public bool SetManualGear (int gear) {
            return false;
        }

        public void ShiftAutomaticMode(int shift) {
            if (_isBlocked) {
                return;
            }
            // The index is clamped to the list bounds, so shift -1 at index 0 stays at 0; an empty
            // list leaves the index at -1.
            automaticGearsIndex += shift;
            if (automaticGearsIndex < 0 ) {
                automaticGearsIndex = 0;
            }
            if (automaticGearsIndex > automaticGears.Count -1) {
                automaticGearsIndex = automaticGears.Count -1;
            }
        }

        public void ShiftManualGear(int shift) {
        }

        public GearboxType Type() {
            return isAutomatic ? GearboxType.Automatic : GearboxType.Manual;
        }


        public void SetAutoManualButton() {
        }


        public virtual void Initialize() {
            InitializeGearBox();
            InitializeClutch();
            print("Truck gearbox intialized");
        }
        void InitializeGearBox() {
            AGXgearBox = new GearBox();
            AGXgearBox.setGearRatios(InitGearBox());
            // Index 1 is FIRST under the enum-value indexing used by LPR2900GearBox, while
            // currentGear still starts at NEUTRAL.
            AGXgearBox.setGear(1);
        }

        void InitializeClutch () {
            AGXDryClutch = new DryClutch();
            // Unlike the dumper clutch, this one auto-locks and starts locked instead of running
            // in manual mode.
            AGXDryClutch.setTorqueCapacity(10000000000);
            AGXDryClutch.setTimeConstant(1);
            AGXDryClutch.setAutoLock(true);
            AGXDryClutch.setLock(true);
        }

        /// <summary>
        /// Subclasses shift by disengaging this clutch, calling setGear and re-engaging it.
        /// </summary>
        public void ClucthPressed () {
            AGXDryClutch.setEngage(false);
        }

        public void ClucthReleased () {
            AGXDryClutch.setEngage(true);
        }

    	agx.RealVector InitGearBox() {
            agx.RealVector ratios = new agx.RealVector();
            // Ratios are copied in order, so the array index equals the AGX gear index.
            for (int i = 0; i < gearRatios.Length; i ++) {
                ratios.Add(gearRatios[i]);
            }
            return ratios;
        }
    }
}
