/*
 * Tests for building and running the drive trains of the backhoe/wheel loader, dozer and excavator
 * tracks in the AGX power line. Each vehicle is assembled on an inactive GameObject with its
 * private fields set by name, then activated and stepped so that the drive train builds its
 * engine, gears and brake hinges. Assertions read the native simulation contents: power-line
 * units, gear ratios, clutch state and the force ranges of brake motors. The engine can be stopped
 * and started to check that the line is rebuilt or reconnected. Further tests cover the steering
 * lock positions and the path from wheel-loader input devices to the throttle, gearbox, brakes and
 * boom.
 */
using System.Linq;
using agxDriveTrain;
using AGXUnity;
using Mock;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.ComponentBasedModel.UserInterface;
using Xunit;

public class DriveTrainTests : VehicleRigScene
{
    /// <summary>
    /// Reads a wheel's brake torque as the upper force bound of its hinge motor, or 0 while that
    /// motor is disabled.
    /// </summary>
    private static double Brake(Constraint wheel)
    {
        var motor = wheel.Native.asHinge().getMotor1D();
        return motor.getEnable() ? motor.getForceRange().Upper : 0;
    }

    /// <summary>
    /// The native AGX simulation, whose Contents list holds the power line and the hinges that the
    /// drive trains create.
    /// </summary>
    private static agxSDK.Simulation Sim { get { return Simulation.Instance.Native; } }

    // ---------------------------------------------------------------- backhoe / wheel loader

    private T FourWheeler<T>(System.Action<GameObject> addParts = null) where T : BackhoeLoaderDriveTrain
    {
        var go = new GameObject("Loader");
        // The object stays inactive while its components are added and configured, so the drive
        // train is enabled only once its fields and the gearbox ratios are in place.
        go.SetActive(false);
        go.AddComponent<ConfigurableVehicle>();
        go.AddComponent<AGXUnity.RigidBody>();
        go.AddComponent<XEBrakes>();
        go.AddComponent<RabbitTurtleComponent>();
        var gearBox = go.AddComponent<ProgressiveGearBox4x4>();
        // Four forward and two reverse ratios, with a separate set for four-wheel drive.
        Set(gearBox, "fGearRatios", new float[] { 4, 3, 2, 1 });
        Set(gearBox, "rGearRatios", new float[] { 4, 3 });
        Set(gearBox, "fGearRatios4x4", new float[] { 5, 4, 3, 2 });
        Set(gearBox, "rGearRatios4x4", new float[] { 5, 4 });
        // Runs before the drive train is added, so extra components such as input devices are
        // present when the train first runs.
        addParts?.Invoke(go);
        var train = go.AddComponent<T>();
        foreach (var wheel in new[] { "_frontLeftHingeGO", "_frontRightHingeGO", "_backLeftHingeGO", "_backRightHingeGO" }) Set(train, wheel, Joint());
        Set(train, "_bodyRigidbody", go.GetComponent<AGXUnity.RigidBody>());
        Set(train, "radiusRear", 1f);
        Set(train, "radiusFront", 0.8f);
        Set(train, "_middleRpms", 1400f);
        Set(train, "wheelsMaterials", new[] { ScriptableObject.CreateInstance<ContactMaterial>(), ScriptableObject.CreateInstance<ContactMaterial>() });
        go.SetActive(true);
        // One step builds the power line before the caller inspects it.
        Host.Step();
        return train;
    }

    [Fact]
    public void BackhoeBuildsItsPowerLineAndAppliesThrottleBrakesAndGearBlocking()
    {
        var train = FourWheeler<BackhoeLoaderDriveTrain>();
        var brakes = train.GetComponent<XEBrakes>();
        var gearBox = train.GetComponent<ProgressiveGearBox4x4>();
        var engine = Get<CombustionEngine>(train, "_combustionEngine");
        // The power line is the first entry in the simulation, followed by one hinge for each of
        // the four wheels.
        Assert.IsType<agxPowerLine.PowerLine>(Sim.Contents[0]);
        Assert.Equal(4, Sim.Contents.OfType<agx.Hinge>().Count());
        Assert.Contains(engine, ((agxPowerLine.PowerLine)Sim.Contents[0]).Units);
        Assert.False(train.IsEngineStarted());

        brakes.NormalizedBrake = 0.4f;
        Host.Step();
        // A brake of 0.4 gives 100000 on the front and 140000 on the back, which is 250000 and
        // 350000 at full pedal.
        Assert.Equal(100000, Brake(Get<Constraint>(train, "_frontLeftHingeGO")), 3);
        Assert.Equal(140000, Brake(Get<Constraint>(train, "_backLeftHingeGO")), 3);

        train.StartEngine(true);
        train.NormalizedThrotle = 0.8f;
        brakes.NormalizedBrake = 0.25f;
        Host.Step();
        // The engine receives 0.6, which is 0.8 × (1 − 0.25): the pedal scales the throttle down.
        Assert.Equal(0.6, engine.getThrottle(), 5);

        brakes.ParkingBrake = true;
        Host.Step(2);
        // The parking brake sets 500000 on every wheel, regardless of the pedal.
        Assert.Equal(500000, Brake(Get<Constraint>(train, "_frontRightHingeGO")), 3);
        Assert.Equal(500000, Brake(Get<Constraint>(train, "_backRightHingeGO")), 3);

        Assert.True(gearBox.isGearRatioBlocked); // in N
        gearBox.SetFMode();
        train.GetComponent<AGXUnity.RigidBody>().LinearVelocity = new Vector3(10, 0, 0);
        // At 10 m/s in F the gearbox unblocks and selects ratio 4, the first forward ratio.
        Host.Step(11);
        Assert.False(gearBox.isGearRatioBlocked);
        Assert.Equal(4, gearBox.gear.getGearRatio(), 4);
        gearBox.GearUp();
        gearBox.GearUp();
        train.GetComponent<AGXUnity.RigidBody>().LinearVelocity = new Vector3(1.5f, 0, 0);
        Host.Step();
        // Two gear-ups reach third gear, and 1.5 m/s is 5.4 km/h, so the gearbox blocks and sets
        // the ratio to 0.
        Assert.True(gearBox.isGearRatioBlocked); // third gear below 9 km/h
        Assert.Equal(0, gearBox.gear.getGearRatio());
    }

    [Fact]
    public void BackhoeTractionModeAndReadouts()
    {
        var train = FourWheeler<BackhoeLoaderDriveTrain>();
        var materials = Get<ContactMaterial[]>(train, "wheelsMaterials");
        train.SetTractionMode(TractionMode.FourWD);
        // In four-wheel drive the front gear ratio of 1.25 equals radiusRear / radiusFront (1 /
        // 0.8), and the wheel friction rises to 1.5; in two-wheel drive the front gear is
        // disconnected at 0 and the friction is 1.
        Assert.Equal(1.25, Get<Gear>(train, "frontGearComp").getGearRatio(), 5);
        Assert.Equal(new Vector2(1.5f, 1.5f), materials[0].FrictionCoefficients);
        train.SetTractionMode(TractionMode.TwoWD);
        Assert.Equal(0, Get<Gear>(train, "frontGearComp").getGearRatio());
        Assert.Equal(new Vector2(1f, 1f), materials[1].FrictionCoefficients);

        train.SetTractionMode(TractionMode.FourWD);
        // At 0.3 m/s on flat ground the front differential stays open; pitching the body 20° locks
        // it.
        train.GetComponent<AGXUnity.RigidBody>().LinearVelocity = new Vector3(0, 0, 0.3f); // slowly, on flat ground
        Host.Step();
        Assert.False(Get<Differential>(train, "frontDifferential").getLockEnabled());
        train.transform.rotation = Quaternion.Euler(-20, 0, 0); // up a steep slope
        Host.Step();
        Assert.True(Get<Differential>(train, "frontDifferential").getLockEnabled());
        train.transform.rotation = Quaternion.identity;
        train.SetTractionMode(TractionMode.TwoWD);

        train.GetComponent<AGXUnity.RigidBody>().LinearVelocity = new Vector3(3, 0, 4);
        // A velocity of (3, 0, 4) has magnitude 5 m/s, which is 18 km/h; the speed alone does not
        // make IsGoingForward true until the gearbox is in F.
        Assert.Equal(18f, train.GetCurrentSpeed());
        Assert.False(train.IsGoingForward());
        train.GetComponent<XEGearBox>().SetFMode();
        Assert.True(train.IsGoingForward());

        Set(train, "rpmAnimModifier", 0.02f);
        train.StartEngine(true);
        train.NormalizedThrotle = 0.8f;
        Host.Step();
        // With a throttle of 0.8 the animation rpm is 1280 in turtle mode and 1880 in rabbit mode.
        Assert.Equal(1280f, Get<float>(train, "customRPM"), 3); // turtle: from the minimum to the middle rpm
        train.GetComponent<RabbitTurtleComponent>().IsRabbitModeActive = true;
        Host.Step();
        Assert.Equal(1880f, Get<float>(train, "customRPM"), 3);
    }

    // ---------------------------------------------------------------- dozer

    /// <summary>A dozer, which the next frame builds.</summary>
    internal static DozerDriveTrain Dozer(out DozerWheelsSteering steering)
    {
        var go = new GameObject("Dozer");
        // Built like the four-wheeler: inactive until the steering sides, each with one front and
        // one back cylindrical joint, and the drive train are added.
        go.SetActive(false);
        go.AddComponent<ConfigurableVehicle>();
        steering = go.AddComponent<DozerWheelsSteering>();
        steering.leftSide = new WheelSide { frontJoints = Joints(1, ConstraintType.CylindricalJoint), backJoints = Joints(1, ConstraintType.CylindricalJoint) };
        steering.rightSide = new WheelSide { frontJoints = Joints(1, ConstraintType.CylindricalJoint), backJoints = Joints(1, ConstraintType.CylindricalJoint) };
        var train = Dozer(go);
        go.SetActive(true);
        return train;
    }

    /// <summary>
    /// Reads a private Gear array by field name, used for the left and right track gears.
    /// </summary>
    private static Gear[] Gears(DozerDriveTrain train, string side) { return Get<Gear[]>(train, side); }

    [Fact]
    public void DozerIsBuiltOnSpawnRebuiltOnEngineStopAndBrakes()
    {
        var train = Dozer(out _);
        Host.Step();
        var firstLine = Sim.Contents[0];
        var firstEngine = Get<CombustionEngine>(train, "_combustionEngine");
        // The dozer creates 12 hinges and holds its brakes at 1000000 while standing.
        Assert.Equal(12, Sim.Contents.OfType<agx.Hinge>().Count());
        Assert.Equal(1000000, Brake(Get<agx.Hinge[]>(train, "_lefttBrakeHinges")[0]), 3);

        train.StartEngine(true);
        Assert.True(train.IsEngineStarted());
        // Stopping the engine removes the old power line from the simulation and disposes its
        // engine, and a new engine object replaces it.
        train.StartEngine(false);
        Assert.DoesNotContain(firstLine, Sim.Contents);
        Assert.True(firstEngine.Disposed);
        Assert.NotSame(firstEngine, Get<CombustionEngine>(train, "_combustionEngine"));
        Assert.False(train.IsEngineStarted());

        train.SetBrake(0.3f);
        // A brake of 0.3 gives 12000 on the sixth right brake hinge, and 2 m/s reads as 7.2 km/h.
        Assert.Equal(12000, Brake(Get<agx.Hinge[]>(train, "_rightBrakeHinges")[5]), 3);
        train.GetComponent<AGXUnity.RigidBody>().LinearVelocity = new Vector3(2, 0, 0);
        Assert.Equal(7.2f, train.GetCurrentSpeed(), 3);
    }

    /// <summary>
    /// Same reading as the constraint overload, for the dozer's native brake hinges.
    /// </summary>
    private static double Brake(agx.Hinge hinge)
    {
        var motor = hinge.getMotor1D();
        return motor.getEnable() ? motor.getForceRange().Upper : 0;
    }

    [Fact]
    public void DozerTurnsLeverThrottleAndSidewaysInputIntoTrackGears()
    {
        var train = Dozer(out var steering);
        Host.Step();
        var engine = Get<CombustionEngine>(train, "_combustionEngine");
        train.StartEngine(true);
        train.GetComponent<DozerGearBox>().SetFMode();
        train.NormalizedThrotle = 0.5f;
        // About 35.5 km/h in F with half throttle gives both tracks ratio 1, an engine throttle of
        // 0.1 and track animation speed 1, with the brakes released.
        train.GetComponent<AGXUnity.RigidBody>().LinearVelocity = new Vector3(9.8611f, 0, 0);
        Host.Step(2);
        Assert.All(Gears(train, "_leftGears").Concat(Gears(train, "_rightGears")), g => Assert.Equal(1, g.getGearRatio()));
        Assert.Equal(0.1, engine.getThrottle(), 5);
        Assert.Equal(1f, train.leftTrackAnim.GetFloat("Speed"), 3);
        Assert.Equal(0, Brake(Get<agx.Hinge[]>(train, "_lefttBrakeHinges")[0]));

        train.NormalizedSidewaysInput = 0.5f; // the first frame past the dead zone only arms the steering
        Host.Step(2);
        // After the arming frame, half sideways input slows the left track to ratio 0.8333 and
        // speeds the right to 2.25, and the left steering lock moves to -0.5.
        Assert.Equal(0.8333, Gears(train, "_leftGears")[0].getGearRatio(), 3);
        Assert.Equal(2.25, Gears(train, "_rightGears")[0].getGearRatio(), 3);
        Assert.Equal(0.8333f, train.LeftTrackInput, 3);
        Assert.Equal(-0.5f, steering.leftSide.frontJoints[0].GetComponents<LockController>()[1].Position);

        train.NormalizedSidewaysInput = -0.9f;
        train.NormalizedThrotle = 1;
        Host.Step();
        // A hard sideways input of -0.9 at full throttle counter-rotates the tracks at -3.9 and
        // 3.9.
        Assert.Equal(-3.9, Gears(train, "_leftGears")[0].getGearRatio(), 3);
        Assert.Equal(3.9, Gears(train, "_rightGears")[0].getGearRatio(), 3);
        Assert.Equal(1, engine.getThrottle(), 5);
        Set(train, "counterRotationLerpSpeed", 25f); // half way to the spin's ratio a frame
        train.NormalizedSidewaysInput = 0.9f;
        Host.Step(3);
        Assert.Equal(2.925, Gears(train, "_leftGears")[0].getGearRatio(), 3); // -3.9, 0, 1.95, 2.925
        Assert.Equal(-2.925, Gears(train, "_rightGears")[0].getGearRatio(), 3);

        train.GetComponent<DozerGearBox>().SetNMode();
        Host.Step();
        // Neutral zeroes the track gears and reapplies the standing brake of 1000000.
        Assert.Equal(0, Gears(train, "_leftGears")[0].getGearRatio());
        Assert.Equal(1000000, Brake(Get<agx.Hinge[]>(train, "_lefttBrakeHinges")[0]), 3);
    }

    // ---------------------------------------------------------------- excavator tracks

    [Fact]
    public void ExcavatorTracksFollowTheEngineTheLockAndTheTrackCommands()
    {
        var train = Excavator(out var hydraulicLock, out _).GetComponent<ExcavatorDriveTrainWheels>();
        var engine = Get<CombustionEngine>(train, "_combustionEngine");
        var line = (agxPowerLine.PowerLine)Sim.Contents[0];
        // The excavator's track drive creates 18 hinges, with a standing brake of 1050000.
        Assert.Equal(18, Sim.Contents.OfType<agx.Hinge>().Count());
        Assert.Equal(1050000, Brake(Get<agx.Hinge[]>(train, "_lefttBrakeHinges")[0]), 3);

        train.SetTracksDirectionAndClutch(1, 1); // engine off: nothing
        Assert.Equal(0f, train.LeftTrackInput);
        train.StartEngine(true);
        Assert.True(train.IsEngineStarted());
        train.SetTracksDirectionAndClutch(0.7f, -0.3f);
        // A command of 0.7 is at least half, so the left track drives at full; -0.3 is below half
        // and passes through unchanged. The clutch engages, the brake releases and the throttle is
        // 0.8.
        Assert.Equal(1f, train.LeftTrackInput); // at least half a track command drives at full
        Assert.Equal(-0.3f, train.RightTrackInput);
        Assert.True(Get<DryClutch>(train, "_leftClutch").isEngaged());
        Assert.Equal(0, Brake(Get<agx.Hinge[]>(train, "_rightBrakeHinges")[0]));
        Assert.Equal(0.8, engine.getThrottle(), 4);
        hydraulicLock.IsLocked = true;
        // With the hydraulic lock on, a track command gives no input and the clutch disengages.
        train.SetTracksDirectionAndClutch(1, 1);
        Assert.Equal(0f, train.LeftTrackInput);
        Assert.False(Get<DryClutch>(train, "_leftClutch").isEngaged());

        train.SetBrake(0.5f, 0);
        // SetBrake takes left and right separately: half of 1050000 on the left, none on the
        // right.
        Assert.Equal(525000, Brake(Get<agx.Hinge[]>(train, "_lefttBrakeHinges")[0]), 3);
        Assert.Equal(0, Brake(Get<agx.Hinge[]>(train, "_rightBrakeHinges")[0]));

        train.StartEngine(false);
        Assert.False(train.IsEngineStarted());
        // A stop detaches the same engine object from the line and drops its connections; a
        // restart adds it back with one connection.
        Assert.DoesNotContain(engine, line.Units);
        Assert.Empty(engine.Connections);
        train.StartEngine(true);
        Assert.Contains(engine, line.Units);
        Assert.Single(engine.Connections);
        Assert.Equal(2, Get<TorqueConverter>(train, "_torqueConverter").Connections.Count); // its old shafts went with the engine

        train.SetGearDirection(-1);
        // The gear direction sets every left and right track gear ratio to -1.
        Assert.All(Get<Gear[]>(train, "_leftGears").Concat(Get<Gear[]>(train, "_rightGears")), g => Assert.Equal(-1, g.getGearRatio()));
    }

    [Fact]
    public void TrackSteeringSetsTheLockPositionsOfEachSide()
    {
        var dozer = new GameObject("Dozer").AddComponent<DozerWheelsSteering>();
        dozer.leftSide = new WheelSide { frontJoints = Joints(1, ConstraintType.CylindricalJoint), backJoints = Joints(1, ConstraintType.CylindricalJoint) };
        dozer.rightSide = new WheelSide { frontJoints = Joints(1, ConstraintType.CylindricalJoint), backJoints = Joints(1, ConstraintType.CylindricalJoint) };
        // The second LockController of each joint carries the steering position; the first is left
        // at 0.
        float Position(Constraint joint) => joint.GetComponents<LockController>()[1].Position;
        // A turn gives opposite positions per side and per end: -1 and 1 on the left front and
        // back, and 1 and -1 on the right front and back. An input of 0 returns them to 0.
        dozer.SelectSteerDirection(0.9f, false);
        Assert.Equal(-1f, Position(dozer.leftSide.frontJoints[0]));
        Assert.Equal(1f, Position(dozer.leftSide.backJoints[0]));
        Assert.Equal(1f, Position(dozer.rightSide.frontJoints[0]));
        Assert.Equal(-1f, Position(dozer.rightSide.backJoints[0]));
        Assert.Equal(0f, dozer.leftSide.frontJoints[0].GetComponents<LockController>()[0].Position);
        dozer.SelectSteerDirection(0, false);
        Assert.Equal(0f, Position(dozer.leftSide.backJoints[0]));

        var excavator = new GameObject("Excavator").AddComponent<ExcavatorWheelsSteering>();
        excavator.leftFrontCylindricalJoint = Joints(1, ConstraintType.CylindricalJoint);
        excavator.leftbackCylindricalJoint = Joints(1, ConstraintType.CylindricalJoint);
        excavator.rightFrontCylindricalJoint = Joints(1, ConstraintType.CylindricalJoint);
        excavator.rightbackCylindricalJoint = Joints(1, ConstraintType.CylindricalJoint);
        // Unequal track commands (0.7, -0.3) give the same pattern as a dozer turn; equal commands
        // (1, 1) centre the joints.
        excavator.SelectSteerDirection(0.7f, -0.3f);
        Assert.Equal(-1f, Position(excavator.leftFrontCylindricalJoint[0]));
        Assert.Equal(1f, Position(excavator.leftbackCylindricalJoint[0]));
        Assert.Equal(1f, Position(excavator.rightFrontCylindricalJoint[0]));
        Assert.Equal(-1f, Position(excavator.rightbackCylindricalJoint[0]));
        excavator.SelectSteerDirection(1, 1);
        Assert.Equal(0f, Position(excavator.leftFrontCylindricalJoint[0]));
    }

    // ---------------------------------------------------------------- wheel-loader input

    [Fact]
    public void WheelLoaderInputReachesTheDriveTrainControllerGearboxThrottleAndBrakes()
    {
        MockWheelLoaderInput input = null;
        // The input mock, throttle, loader controller and input manager are added before the drive
        // train so that it sees them when it first runs.
        var train = FourWheeler<WheelLoaderDriveTrain>(go =>
        {
            input = go.AddComponent<MockWheelLoaderInput>();
            go.AddComponent<XEThrottle>();
            var controller = go.AddComponent<WheelLoaderXEController>();
            Set(controller, "BoomPrismatic", Joint(ConstraintType.Prismatic));
            Set(controller, "BucketPrismatic", Joint(ConstraintType.Prismatic));
            Set(controller, "SteerHinge", Joint());
            go.AddComponent<WheelLoaderInputManager>();
        });
        var loader = train.GetComponent<WheelLoaderXEController>();
        var boom = Get<Constraint>(loader, "BoomPrismatic");
        input.externalInputsEnabled = true;
        input.Ignition = true;
        input.Throttle = 0.7f;
        input.FrontBrake = 0.3f;
        input.Parking = true;
        input.Boom = 0.5f;
        input.Steer = -1;
        Host.Step();
        // One step carries ignition, throttle, front brake and parking brake from the input device
        // to the drive-train components.
        Assert.True(train.IsEngineStarted());
        Assert.Equal(0.7f, train.GetComponent<XEThrottle>().NormalizedThrottle);
        Assert.Equal(0.3f, train.GetComponent<XEBrakes>().NormalizedBrake);
        Assert.True(train.GetComponent<XEBrakes>().ParkingBrake);
        Get<CombustionEngine>(train, "_combustionEngine").RPM = 700; // idle: the hydraulics at their rated speed
        Host.Step();
        // The engine receives 0.7 × (1 − 0.3) = 0.49.
        Assert.Equal(0.49, Get<CombustionEngine>(train, "_combustionEngine").getThrottle(), 5); // the device's throttle reaches the engine, less the brake's 0.3
        Assert.True(boom.GetController<TargetSpeedController>().Enable);
        Assert.Equal(-0.2f, Get<Constraint>(loader, "SteerHinge").GetController<TargetSpeedController>().Speed, 4); // ramping to -0.5

        var gearBox = train.GetComponent<XEGearBox>();
        input.PressLeverGearShift(XEGearBox.LeverGears.F);
        input.PressGearUp();
        // F then one gear-up gives gear 2.
        Assert.Equal(2, gearBox.Gear());
        input.PressThrottleLock();
        input.Throttle = 0.2f;
        Host.Step();
        // With the throttle locked, the device's new 0.2 is ignored and 0.7 is kept; pressing
        // again releases the lock.
        Assert.Equal(0.7f, train.GetComponent<XEThrottle>().NormalizedThrottle);
        input.PressThrottleLock();
        Assert.False(train.GetComponent<XEThrottle>().IsThrottleLocked);

        input.Boom = 0;
        boom.Native.Angle = 0.4;
        input.PressKickoutBoomButton();
        // Saves 0.4 as the kickout height; after the boom is moved down to 0.1, the top kickout
        // drives it upward and locks it once it is back at 0.4.
        input.PressKickoutBoomSavePos();
        boom.Native.Angle = 0.1;
        input.PressKickoutBoomTop(); // drives the boom back up to the saved height
        Host.Step();
        Assert.True(boom.GetController<TargetSpeedController>().Speed > 0);
        boom.Native.Angle = 0.4;
        Host.Step();
        Assert.True(boom.GetController<LockController>().Enable);
        // Floating mode releases the boom lock.
        input.PressFloatingMode();
        Host.Step();
        Assert.True(loader.IsFloatingModeEnabled());
        Assert.False(boom.GetController<LockController>().Enable);

        // Without the input manager, the device's gear-up press no longer reaches the gearbox,
        // which stays in gear 2.
        Object.DestroyImmediate(train.GetComponent<WheelLoaderInputManager>());
        input.PressGearUp();
        Assert.Equal(2, gearBox.Gear());
    }
}
