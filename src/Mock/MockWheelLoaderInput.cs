/*
 * Stands in for a wheel loader's controls. Public fields hold the analog and on/off control
 * values, and each Press method raises its matching event so that subscribers react as they would
 * to a button press. The fields carry no logic, so any code that reads them sees exactly what was
 * last assigned. Events are raised synchronously inside the Press call.
 */
using UnityEngine;
using VehicleDynamics;

namespace Mock
{
    public class MockWheelLoaderInput : MonoBehaviour
    {
        public delegate void GearUp();
        public delegate void GearDown();
        /// <summary>
        /// This is the only delegate that takes an argument: the lever gear position, passed on to
        /// subscribers.
        /// </summary>
        public delegate void LeverGearShift(XEGearBox.LeverGears gear);
        public delegate void ProgressiveGearUp();
        public delegate void ProgressiveGearDown();
        public delegate void ThrottleLocked();
        public delegate void FloatingModeToogle();
        public delegate void KickoutBoomButtonToogle();
        public delegate void KickoutBoomSavePos();
        public delegate void KickoutBoomTopModeActive();
        public delegate void KickoutBucketButtonToogle();
        public delegate void KickoutBucketSavePos();
        public delegate void KickoutBucketTopModeActive();

        public event GearUp EventGearUp;
        public event GearDown EventGearDown;
        public event LeverGearShift EventLeverGearShift;
        public event ProgressiveGearUp EventProgressiveGearUp;
        public event ProgressiveGearDown EventProgressiveGearDown;
        public event ThrottleLocked EventToogleThrottleLocked;
        public event FloatingModeToogle EventFloatingModeEnableToogle;
        public event KickoutBoomButtonToogle EventKickoutBoomButtonToogle;
        public event KickoutBoomSavePos EventKickoutBoomSavePos;
        public event KickoutBoomTopModeActive EventKickoutBoomTopModeActive;
        /// <summary>
        /// Uses the top-mode delegate type, so its handlers take no arguments, like the other
        /// kickout events.
        /// </summary>
        public event KickoutBoomTopModeActive EventKickoutBoomBottomModeActive;
        public event KickoutBucketButtonToogle EventKickoutBucketButtonToogle;
        public event KickoutBucketSavePos EventKickoutBucketSavePos;
        public event KickoutBucketTopModeActive EventKickoutBucketTopModeActive;
        public event KickoutBucketTopModeActive EventKickoutBucketBottomModeActive;

        /// <summary>
        /// Plain control values that callers set directly; this class neither reads nor limits
        /// them, so it enforces no range.
        /// </summary>
        public bool externalInputsEnabled;
        public bool Ignition;
        public float Throttle;
        public float FrontBrake;
        public float Steer;
        public bool Clutch;
        public float Bucket;
        public float Boom;
        public bool Parking;

        /// <summary>
        /// Every Press method uses a null-conditional invoke, so a press with no handlers attached
        /// does nothing instead of throwing.
        /// </summary>
        public void PressGearUp() { EventGearUp?.Invoke(); }
        public void PressGearDown() { EventGearDown?.Invoke(); }
        /// <summary>
        /// Passes the chosen lever gear unchanged to every handler.
        /// </summary>
        public void PressLeverGearShift(XEGearBox.LeverGears gear) { EventLeverGearShift?.Invoke(gear); }
        public void PressProgressiveGearUp() { EventProgressiveGearUp?.Invoke(); }
        public void PressProgressiveGearDown() { EventProgressiveGearDown?.Invoke(); }
        public void PressThrottleLock() { EventToogleThrottleLocked?.Invoke(); }
        public void PressFloatingMode() { EventFloatingModeEnableToogle?.Invoke(); }
        public void PressKickoutBoomButton() { EventKickoutBoomButtonToogle?.Invoke(); }
        public void PressKickoutBoomSavePos() { EventKickoutBoomSavePos?.Invoke(); }
        public void PressKickoutBoomTop() { EventKickoutBoomTopModeActive?.Invoke(); }
        public void PressKickoutBoomBottom() { EventKickoutBoomBottomModeActive?.Invoke(); }
        public void PressKickoutBucketButton() { EventKickoutBucketButtonToogle?.Invoke(); }
        public void PressKickoutBucketSavePos() { EventKickoutBucketSavePos?.Invoke(); }
        public void PressKickoutBucketTop() { EventKickoutBucketTopModeActive?.Invoke(); }
        public void PressKickoutBucketBottom() { EventKickoutBucketBottomModeActive?.Invoke(); }
    }
}
