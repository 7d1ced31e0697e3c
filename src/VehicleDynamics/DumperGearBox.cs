/*
 * Base dumper gearbox meeting IGearboxExtended. Initialize builds an AGX GearBox from the
 * serialized gearRatios and a DryClutch in manual mode, and Dumper775GearBox shifts by overriding
 * the virtual SetAutomaticMode and ShiftSecuencialGear. ShiftAutomaticMode steps through the
 * automaticGears list and hands the chosen mode to SetAutomaticMode, and SetBlocked stops both
 * routes. GetCustomRPMs estimates engine speed from vehicle speed and the engaged ratio. Several
 * interface members return constant values.
 */
using System;
using System.Collections.Generic;
using agx;
using agxDriveTrain;
using AGXUnity;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.Common.Interfaces;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics {
    public class DumperGearBox : BaseVehicleComponent, IGearboxExtended {
        [HideInInspector]
        public int currentGear;
        [HideInInspector]
        public GearboxAutomaticGear currentGearLeverGear;
        public bool isAutomatic = false;
        [HideInInspector]
        public int currentDesiredGear;
        [SerializeField] protected DumperDrivetrain dumperDriveTrain;
        [SerializeField] protected DumperBrakes dumperBrakes;
        [SerializeField] int automaticGearsIndex;
        [SerializeField] List<GearboxAutomaticGear> automaticGears;


        [SerializeField] int m_forwardGearCount;
        [SerializeField] int m_reverseGearCount;

        protected bool _isBlocked = false;
        [HideInInspector]
        public GearBox AGXgearBox;

        [HideInInspector]
        public DryClutch AGXDryClutch;

        /// <summary>
        /// gearRatios is ordered by AGX gear index, which is currentGear + 1, while rpmsTopRatios
        /// and rpmsBottonRatios are indexed by currentGear directly.
        /// </summary>
        [SerializeField] protected double[] gearRatios;
        [SerializeField] protected double[] rpmsTopRatios;
        [SerializeField] protected double[] rpmsBottonRatios;
        const float finalGearRelation = 1 / 10f;
        protected const float defaultTorqueCapacty = 1225;
        #region Interfaces
        public bool IsBlocked { get { return _isBlocked; } }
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

        public int PreselectedGear
        {
            // Reports the desired gear, not the engaged one.
            get { return currentDesiredGear; }
        }

        public float XEGear
        {
            get { return 0; }
        }
        public int Gear () {
            return currentGear;
        }

        public GearboxAutomaticGear GetAutomaticMode () {
            return currentGearLeverGear;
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
        public virtual void SetAutomaticMode(int mode) {
        }

        public virtual void SetAutomaticMode(GearboxAutomaticGear _mode) {
        }

        public virtual void ShiftSecuencialGear (int shift) {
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
            // The index is clamped to the list, so four modes at index 3 shifted by +1 stay at 3,
            // and the list must not be empty. Direct SetAutomaticMode calls do not move this
            // index.
            automaticGearsIndex += shift;
            if (automaticGearsIndex < 0 ) {
                automaticGearsIndex = 0;
            }
            if (automaticGearsIndex > automaticGears.Count -1) {
                automaticGearsIndex = automaticGears.Count -1;
            }
            SetAutomaticMode(automaticGears[automaticGearsIndex]);
        }

        public void ShiftManualGear(int shift) {
        }

        public GearboxType Type() {
            return isAutomatic ? GearboxType.Automatic : GearboxType.Manual;
        }


        public void SetAutoManualButton() {
        }
        #endregion

        public virtual void Initialize() {
            InitializeGearBox();
            InitializeClutch();
            print("Dumper gearbox intialized");
        }
        void InitializeGearBox() {
            AGXgearBox = new GearBox();
            AGXgearBox.setGearRatios(InitGearBox());
            // Index 1 matches currentGear 0 under the plus-one mapping.
            AGXgearBox.setGear(1);
        }

        void InitializeClutch () {
            AGXDryClutch = new DryClutch();
            // This capacity is only the starting value; Dumper775GearBox resets the capacity every
            // frame.
            AGXDryClutch.setTorqueCapacity(10000000000);
            AGXDryClutch.setTimeConstant(1);
            AGXDryClutch.setManualMode(true);
        }

        public void ClucthPressed () {
            AGXDryClutch.setEngage(false);
        }

        public void ClucthReleased () {
            AGXDryClutch.setEngage(true);
        }

        RealVector InitGearBox() {
            // Ratios are copied in array order, and an empty array gives an empty vector.
            RealVector ratios = new RealVector();
            for (int i = 0; i < gearRatios.Length; i ++) {
                ratios.Add(gearRatios[i]);
            }
            return ratios;
        }

        public float GetCustomRPMs() {
            // With the clutch out, or in neutral or reverse, the engine's own RPM is returned.
            if (!(AGXDryClutch.isEngaged()) || currentGear == 0 || currentGear == -1 ) {
                return dumperDriveTrain.GetRPMCombustionEngineAGX();
            }
            // For example, 5 m/s in a gear with ratio 8 gives 5 × 8 × 0.1 × 60 / 2.042035 ≈ 117.5.
            float rpms = dumperDriveTrain.GetSpeedMeterPerSecond() * (float)gearRatios[currentGear + 1] * finalGearRelation  * 60 / (2.042035f);
            // The estimate never drops below the engine RPM.
            rpms = rpms > dumperDriveTrain.GetRPMCombustionEngineAGX() ? rpms : dumperDriveTrain.GetRPMCombustionEngineAGX();
            return rpms;
        }
    }
}
