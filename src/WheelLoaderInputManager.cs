/*
 * Bridges a wheel-loader input source to the vehicle's drivetrain, controller, gearbox, throttle
 * and brakes on the same GameObject. Update copies continuous values such as throttle, steering,
 * boom and bucket every frame, but only while the input reports external inputs enabled. Discrete
 * actions such as gear shifts and kickout toggles arrive as events. Start subscribes to them and
 * OnDestroy unsubscribes, and their handlers forward to the gearbox, throttle or controller.
 */
using UnityEngine;
using System;
using Mock;
using VehicleDynamics.AGX;
using VehicleDynamics;

public class WheelLoaderInputManager : MonoBehaviour
{
    MockWheelLoaderInput wheelLoaderInput;
    WheelLoaderDriveTrain wheelLoaderDriveTrain;
    WheelLoaderXEController wheelLoaderController;
    XEGearBox gearBox;
    XEThrottle throttle;
    XEBrakes brakes;

    // Start is called before the first frame update
    void Start()
    {
        // All six components are looked up on this GameObject only. Any that is absent stays null,
        // and the first call through it throws NullReferenceException.
        wheelLoaderInput = GetComponent<MockWheelLoaderInput>();
        wheelLoaderDriveTrain = GetComponent<WheelLoaderDriveTrain>();
        wheelLoaderController = GetComponent<WheelLoaderXEController>();
        gearBox = GetComponent<XEGearBox>();
        throttle = GetComponent<XEThrottle>();
        brakes = GetComponent<XEBrakes>();

        // Handlers are attached once here. The matching removals in OnDestroy stop the input
        // object from invoking this component after it is destroyed.
        wheelLoaderInput.EventGearUp += new MockWheelLoaderInput.GearUp(GearUp);
        wheelLoaderInput.EventGearDown += new MockWheelLoaderInput.GearDown(GearDown);

        wheelLoaderInput.EventLeverGearShift += new MockWheelLoaderInput.LeverGearShift(LeverGearShift);

        wheelLoaderInput.EventProgressiveGearUp += new MockWheelLoaderInput.ProgressiveGearUp(ProgressiveGearUp);
        wheelLoaderInput.EventProgressiveGearDown += new MockWheelLoaderInput.ProgressiveGearDown(ProgressiveGearDown);

        wheelLoaderInput.EventToogleThrottleLocked += new MockWheelLoaderInput.ThrottleLocked(ToogleThrottleLocked);
        wheelLoaderInput.EventFloatingModeEnableToogle += new MockWheelLoaderInput.FloatingModeToogle(ToogleFloatingMode);
        wheelLoaderInput.EventKickoutBoomButtonToogle += new MockWheelLoaderInput.KickoutBoomButtonToogle(KickoutBoomButtonToogle);
        wheelLoaderInput.EventKickoutBoomSavePos += new MockWheelLoaderInput.KickoutBoomSavePos(KickoutBoomSavePos);
        wheelLoaderInput.EventKickoutBoomTopModeActive += new MockWheelLoaderInput.KickoutBoomTopModeActive(KickoutBoomTopModeActive);
        // The bottom-mode handlers are wrapped in the TopModeActive delegate type. This works
        // because both handlers take no arguments.
        wheelLoaderInput.EventKickoutBoomBottomModeActive += new MockWheelLoaderInput.KickoutBoomTopModeActive(KickoutBoomBottomModeActive);
        wheelLoaderInput.EventKickoutBucketButtonToogle += new MockWheelLoaderInput.KickoutBucketButtonToogle(KickoutBucketButtonToogle);
        wheelLoaderInput.EventKickoutBucketSavePos += new MockWheelLoaderInput.KickoutBucketSavePos(KickoutBucketSavePos);
        wheelLoaderInput.EventKickoutBucketTopModeActive += new MockWheelLoaderInput.KickoutBucketTopModeActive(KickoutBucketTopModeActive);
        wheelLoaderInput.EventKickoutBucketBottomModeActive += new MockWheelLoaderInput.KickoutBucketTopModeActive(KickoutBucketBottomModeActive);
    }

    // Update is called once per frame
    void Update()
    {
        // When external inputs are off nothing is written, so the components keep whatever values
        // they last received.
        if (wheelLoaderInput.externalInputsEnabled)
        {
            UpdateIgnition();
            UpdateThrottle();
            UpdateSteer();
            UpdateClutch();
            UpdateBrakes();
            UpdateBucket();
            UpdateBoom();
            UpdateParking();
        }
    }

    void UpdateIgnition()
    {
        // The engine is only started here, never stopped. A false Ignition leaves a running engine
        // as it is, and the started check avoids repeated start calls.
        if (wheelLoaderInput.Ignition && !wheelLoaderDriveTrain.IsEngineStarted())
        {
            wheelLoaderDriveTrain.StartEngine(true);
        }
    }

    void UpdateThrottle()
    {
        // The input value is passed through as is, with no scaling or clamping in this class.
        // Steer, clutch, bucket and boom follow the same pattern.
        throttle.NormalizedThrottle = wheelLoaderInput.Throttle;
    }

    void UpdateBrakes()
    {
        // Only the front brake value feeds the normalized brake.
        brakes.NormalizedBrake = wheelLoaderInput.FrontBrake;
    }

    void UpdateSteer()
    {
        wheelLoaderController.SetSteer(wheelLoaderInput.Steer);
    }

    void UpdateClutch()
    {
        wheelLoaderDriveTrain.SetClutch(wheelLoaderInput.Clutch);
    }

    void UpdateBucket()
    {
        wheelLoaderController.SetBucket(wheelLoaderInput.Bucket);
    }

    void UpdateBoom()
    {
        wheelLoaderController.SetBoom(wheelLoaderInput.Boom);
    }

    void UpdateParking()
    {
        // Copied every frame, so the parking brake follows the input's value for as long as
        // external inputs stay enabled.
        brakes.ParkingBrake = wheelLoaderInput.Parking;
    }

    /// <summary>
    /// Public, so code outside this class can call it directly as well as through the event.
    /// </summary>
    public void GearUp()
    {
        gearBox.GearUp();
    }

    public void GearDown()
    {
        gearBox.GearDown();
    }

    void ProgressiveGearDown()
    {
        gearBox.ProgressiveGearDown();
    }

    void ProgressiveGearUp()
    {
        gearBox.ProgressiveGearUp();
    }

    void LeverGearShift(XEGearBox.LeverGears gear)
    {
        // Only R, N and F change the gearbox mode. Any other lever value falls to the default and
        // is ignored.
        switch (gear)
        {
            case XEGearBox.LeverGears.R:
                gearBox.SetRMode();
                break;
            case XEGearBox.LeverGears.N:
                gearBox.SetNMode();
                break;
            case XEGearBox.LeverGears.F:
                gearBox.SetFMode();
                break;
            default:
                break;
        }
    }

    void ToogleThrottleLocked()
    {
        // Toggles by reading the current lock state and calling the opposite operation.
        if (throttle.IsThrottleLocked)
        {
            throttle.UnlockThrottle();
        }
        else
        {
            throttle.LockThrottle();
        }
    }

    void ToogleFloatingMode()
    {
        // Like the kickout toggles below, this flips a flag by reading the controller's current
        // state and passing its negation.
        wheelLoaderController.FloatingModeEnabled(!wheelLoaderController.IsFloatingModeEnabled());
    }
    void KickoutBoomButtonToogle()
    {
        wheelLoaderController.SetKickoutBoomButtonActive(!wheelLoaderController.KickoutBoomButtonActive);
    }
    void KickoutBoomTopModeActive()
    {
        wheelLoaderController.ActivateKickoutBoomTopOrFloatingMode();
    }
    void KickoutBoomBottomModeActive()
    {
        wheelLoaderController.ActivateKickoutBoomBottomMode();
    }
    void KickoutBoomSavePos()
    {
        wheelLoaderController.SaveKickoutBoomPos();
    }
    void KickoutBucketButtonToogle()
    {
        wheelLoaderController.SetKickoutBucketButtonActive(!wheelLoaderController.KickoutBucketButtonActive);
    }
    void KickoutBucketTopModeActive()
    {
        wheelLoaderController.ActivateKickoutBucketTopOrFloatingMode();
    }
    void KickoutBucketBottomModeActive()
    {
        wheelLoaderController.ActivateKickoutBucketBottomMode();
    }
    void KickoutBucketSavePos()
    {
        wheelLoaderController.SaveKickoutBucketPos();
    }

    private void OnDestroy()
    {
        // The try catches the exception thrown when the input reference is null, for example when
        // the component was missing or Start never ran, and prints it instead.
        try
        {
            // Removal works with new delegate instances because delegates compare equal when they
            // point at the same method on the same target.
            wheelLoaderInput.EventGearUp -= new MockWheelLoaderInput.GearUp(GearUp);
            wheelLoaderInput.EventGearDown -= new MockWheelLoaderInput.GearDown(GearDown);

            wheelLoaderInput.EventLeverGearShift -= new MockWheelLoaderInput.LeverGearShift(LeverGearShift);

            wheelLoaderInput.EventProgressiveGearUp -= new MockWheelLoaderInput.ProgressiveGearUp(ProgressiveGearUp);
            wheelLoaderInput.EventProgressiveGearDown -= new MockWheelLoaderInput.ProgressiveGearDown(ProgressiveGearDown);

            wheelLoaderInput.EventToogleThrottleLocked -= new MockWheelLoaderInput.ThrottleLocked(ToogleThrottleLocked);
            wheelLoaderInput.EventFloatingModeEnableToogle -= new MockWheelLoaderInput.FloatingModeToogle(ToogleFloatingMode);
            wheelLoaderInput.EventKickoutBoomButtonToogle -= new MockWheelLoaderInput.KickoutBoomButtonToogle(KickoutBoomButtonToogle);
            wheelLoaderInput.EventKickoutBoomSavePos -= new MockWheelLoaderInput.KickoutBoomSavePos(KickoutBoomSavePos);
            wheelLoaderInput.EventKickoutBoomTopModeActive -= new MockWheelLoaderInput.KickoutBoomTopModeActive(KickoutBoomTopModeActive);
            wheelLoaderInput.EventKickoutBoomBottomModeActive -= new MockWheelLoaderInput.KickoutBoomTopModeActive(KickoutBoomBottomModeActive);
            wheelLoaderInput.EventKickoutBucketButtonToogle -= new MockWheelLoaderInput.KickoutBucketButtonToogle(KickoutBucketButtonToogle);
            wheelLoaderInput.EventKickoutBucketSavePos -= new MockWheelLoaderInput.KickoutBucketSavePos(KickoutBucketSavePos);
            wheelLoaderInput.EventKickoutBucketTopModeActive -= new MockWheelLoaderInput.KickoutBucketTopModeActive(KickoutBucketTopModeActive);
            wheelLoaderInput.EventKickoutBucketBottomModeActive -= new MockWheelLoaderInput.KickoutBucketTopModeActive(KickoutBucketBottomModeActive);
        }
        catch (Exception ex)
        {
            print("WheelLoaderInputManager destroyed " + ex);
        }
    }
}
