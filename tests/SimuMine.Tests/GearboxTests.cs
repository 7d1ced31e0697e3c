/*
 * Drives each gearbox type (dozer, progressive, four-by-four, excavator, skid-steer, dumper and
 * low-profile) through its lever, shift and mode calls. It checks the ratio each gives its AGX
 * gear, dry clutch or gearbox. Components are spawned inactive and activated after their private
 * fields are set. Most checks follow host frames, because the gearboxes move toward a ratio over
 * frames or hold a gear for a time before shifting. The dumper helper builds the vehicle, drive
 * train and brakes around its gearbox and returns the engine so tests can force its RPM.
 */
using System.Collections.Generic;
using agxDriveTrain;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using Xunit;

public class GearboxTests : VehicleRigScene
{
    /// <summary>Builds the vehicle's GameObject inactive, adds its parts, then activates it, as a prefab spawns.</summary>
    private static T Spawn<T>(System.Action<GameObject> addParts, params (string, object)[] fields) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        // Parts added here, such as a drive train the component uses, exist before the component
        // itself is added.
        addParts?.Invoke(go);
        var component = go.AddComponent<T>();
        // Fields are set by name while the object is inactive, so the component's Awake or
        // OnEnable sees them on activation.
        foreach (var (field, value) in fields) Set(component, field, value);
        // Activation runs the pending Awake and OnEnable of every component on the object.
        go.SetActive(true);
        return component;
    }

    [Fact]
    public void DozerLeverChoosesTheGearAndReportsIt()
    {
        var driveTrain = DriveTrainTests.Dozer(out _);
        var mode = driveTrain.GetComponent<RabbitTurtleComponent>();
        var box = driveTrain.GetComponent<DozerGearBox>();
        Host.Step(); // the dozer's drive train builds itself and starts its gearbox
        driveTrain.StartEngine(true);

        box.SetFMode();
        Host.Step();
        Assert.Equal(3, box.gear.getGearRatio(), 5);
        mode.IsRabbitModeActive = false;
        box.GearUp();
        Host.Step();
        Assert.Equal(3, box.gear.getGearRatio(), 5); // second gear, 2, slowed by the turtle's 1.5
        Assert.Equal(2, box.XEGear);
        Assert.Equal(GearboxAutomaticGear.D, box.GetAutomaticMode());

        box.SetRMode();
        Host.Step();
        Assert.Equal(4.5, box.gear.getGearRatio(), 5);
        Assert.Equal(1, box.XEGear);

        box.SetNMode();
        Host.Step();
        Assert.Equal(0, box.currentGearRatio);
        Assert.Equal(GearboxAutomaticGear.N, box.GetAutomaticMode());
    }

    [Fact]
    public void ProgressiveGearboxStepsTowardTheGearRatio()
    {
        var box = Spawn<ProgressiveGearBox>(null, ("fGearRatios", new float[] { 4, 2.5f, 1.5f, 1 }), ("rGearRatios", new float[] { 3, 2 }));
        box.Initialize();
        box.GearUp();
        Assert.Equal(0, box.XEGear); // the lever is in N: no shift
        box.SetFMode();
        // Eight frames are expected to bring the gear to the first forward ratio, 4.
        Host.Step(8);
        Assert.Equal(4, box.gear.getGearRatio(), 4);

        box.GearUp();
        Host.Step(3);
        Assert.Equal(2.5, box.gear.getGearRatio(), 4);
        box.GearUp(); // a shorter interval takes smaller steps
        Host.Step();
        // Going from 2.5 toward 1.5, one frame reaches 2.2, which is 0.3 of the 1.0 gap; three
        // more frames reach 1.5.
        Assert.Equal(2.2, box.gear.getGearRatio(), 4);
        Host.Step(3);
        Assert.Equal(1.5, box.gear.getGearRatio(), 4);

        // Blocking zeroes currentGearRatio while the AGX gear keeps its last ratio of 1.5.
        box.isGearRatioBlocked = true;
        Host.Step();
        Assert.Equal(0, box.currentGearRatio);
        Assert.Equal(1.5, box.gear.getGearRatio(), 4);
    }

    [Fact]
    public void FourByFourGearboxTakesTheRatioOfTheActiveSet()
    {
        var box = Spawn<ProgressiveGearBox4x4>(null, ("fGearRatios", new float[] { 4, 2.5f, 1.5f, 1 }), ("rGearRatios", new float[] { 3, 2 }),
            ("fGearRatios4x4", new float[] { 5, 3, 2, 1.2f }), ("rGearRatios4x4", new float[] { 4, 3 }));
        box.Initialize();
        box.SetFMode();
        // Five progressive steps from first gear land halfway to second: 3.25, between 4 and 2.5.
        for (int i = 0; i < 5; i++) box.ProgressiveGearUp();
        Host.Step();
        Assert.Equal(3.25f, box.desiredGearRatio, 4);
        // Switching to the 4x4 set keeps that place between gears: 4, between 5 and 3.
        box.SetMode(true);
        Host.Step();
        Assert.Equal(4f, box.desiredGearRatio, 4);
        // Twenty frames are expected to carry the AGX gear all the way to the new desired ratio of
        // 4.
        Host.Step(20);
        Assert.Equal(4, box.gear.getGearRatio(), 4);
    }

    [Fact]
    public void ExcavatorSpeedWheelSetsTheRatioByMode()
    {
        var box = Excavator(out _, out _).GetComponent<ExcavatorGearBox>(); // ratios 1 to 5, started by the drive train
        // Turtle mode is active from the start, so the first wheel value is read with the turtle's
        // ratios.
        Assert.True(box.IsTurtleModeActive());

        // The same wheel value of 0.5 gives 4 in turtle mode and 2 in rabbit mode; gearWheelValue
        // keeps the last value set.
        box.SetGearWheelValue(0.5f);
        Assert.Equal(4, box.AGXgear.getGearRatio(), 4);
        Assert.Equal(0.5f, box.gearWheelValue);
        box.ActiveRabbitMode();
        box.SetGearWheelValue(0.5f);
        Assert.Equal(2, box.gearRatio, 4);
        Assert.Equal(2, box.AGXgear.getGearRatio(), 4);
    }

    [Fact]
    public void SkidSteerRatioMovesTowardTheModeAndTurningRatio()
    {
        RabbitTurtleComponent mode = null;
        var box = Spawn<SkidSteerGearBox>(go => mode = go.AddComponent<RabbitTurtleComponent>(),
            ("hareGearRatio", 2f), ("turtleGearRatio", 4f), ("hareTurnGearRatio", 1f), ("turtleTurnGearRatio", 6f), ("gearChangeSpeed", 5f));
        box.Initialize();
        Host.Step();
        Assert.Equal(1.3, box.AGXgear.getGearRatio(), 4); // from AGX's 1 toward the turtle's 4, a tenth a frame
        // Turning switches the target to the turtle's turning ratio, 6, and a hundred frames
        // settle it exactly.
        box.isTurning = true;
        Host.Step(100);
        Assert.Equal(6, box.AGXgear.getGearRatio());
        // Rabbit mode while still turning targets the hare's turning ratio, 1.
        mode.IsRabbitModeActive = true;
        Host.Step(100);
        Assert.Equal(1, box.AGXgear.getGearRatio());
    }

    /// <summary>
    /// Builds a dumper whose gearRatios hold reverse at index 0, neutral at 1 and seven forward
    /// ratios, each rpm entry spanning 1000 to 1800. The asserts below show R at AGX gear 0, P at 1
    /// and D starting at 2.
    /// </summary>
    private Dumper775GearBox SpawnDumper(out DumperDrivetrain driveTrain, out DumperBrakes brakes, out CombustionEngine engine)
    {
        DumperDrivetrain train = null;
        DumperBrakes parking = null;
        var box = Spawn<Dumper775GearBox>(go =>
            {
                go.AddComponent<ConfigurableVehicle>();
                train = go.AddComponent<DumperDrivetrain>();
                parking = go.AddComponent<DumperBrakes>();
                Set(train, "chassis", go.AddComponent<AGXUnity.RigidBody>());
            },
            ("gearRatios", new double[] { -5, 0, 5, 4, 3, 2, 1.5, 1, 0.8 }),
            ("rpmsTopRatios", new double[] { 1800, 1800, 1800, 1800, 1800, 1800, 1800, 1800 }),
            ("rpmsBottonRatios", new double[] { 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000 }));
        // cluthTorqueModifier is a public field, set after activation but before the first frame.
        box.cluthTorqueModifier = new float[] { 1, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1, 1 };
        Set(box, "dumperDriveTrain", train);
        Set(box, "dumperBrakes", parking);
        Host.Step(); // the vehicle starts its drive train, which builds its engine and starts the gearbox
        // The engine is read from the drive train's private field only after the frame that builds
        // it.
        engine = Get<CombustionEngine>(train, "_combustionEngine");
        driveTrain = train;
        brakes = parking;
        return box;
    }

    [Fact]
    public void DumperLeverSelectsTheGearAndTheParkingBrake()
    {
        var box = SpawnDumper(out _, out var brakes, out _);
        Assert.Equal(1, box.AGXgearBox.getGear());
        Assert.True(brakes.ParkingBrake);
        Assert.Equal(GearboxAutomaticGear.P, box.GetAutomaticMode());
        // In park the lever preselects gear 3, which later acts as the automatic top gear.
        Assert.Equal(3, box.PreselectedGear);

        box.SetAutomaticMode(GearboxAutomaticGear.D); // from park straight to drive
        Assert.False(brakes.ParkingBrake);
        Assert.Equal(2, box.AGXgearBox.getGear());
        box.SetAutomaticMode(GearboxAutomaticGear.R);
        Assert.Equal(0, box.AGXgearBox.getGear());
        Assert.False(brakes.ParkingBrake);
        box.SetAutomaticMode(GearboxAutomaticGear.D2);
        Assert.Equal(3, box.AGXgearBox.getGear());
        // Passing through N and back to D returns to AGX gear 2, D's starting gear.
        box.SetAutomaticMode(GearboxAutomaticGear.N);
        box.SetAutomaticMode(GearboxAutomaticGear.D);
        Assert.Equal(2, box.AGXgearBox.getGear());
        // While blocked, the request for P is ignored and the lever stays in D.
        box.SetBlocked(true);
        box.SetAutomaticMode(GearboxAutomaticGear.P);
        Assert.Equal(GearboxAutomaticGear.D, box.GetAutomaticMode());
    }

    [Fact]
    public void DumperShiftsOnTheRpmTablesWithHoldTimesAndTheClutchFollowsTheSlope()
    {
        var box = SpawnDumper(out var driveTrain, out _, out var engine);
        box.SetAutomaticMode(GearboxAutomaticGear.N);
        box.SetAutomaticMode(GearboxAutomaticGear.D);
        // 2000 is above every 1800 top, so an up-shift is expected, but only after the gear's hold
        // time.
        engine.RPM = 2000;
        Host.Step();
        Assert.Equal(2, box.Gear());
        Host.Step(100);
        Assert.Equal(2, box.Gear()); // held for 3 s
        Host.Step(60);
        Assert.Equal(3, box.Gear());
        Host.Step(200);
        Assert.Equal(3, box.Gear()); // the preselected top gear
        box.ShiftSecuencialGear(1);
        Host.Step(2);
        Assert.Equal(4, box.Gear());
        box.ShiftSecuencialGear(-1); // preselected 3 again: below the top rpm of 4th the gearbox takes it
        engine.RPM = 1500;
        Host.Step();
        Assert.Equal(3, box.Gear());
        // At these checks Gear() reads one below AGXgearBox.getGear(): 3 against 4 here, and 1
        // against 2 below.
        Assert.Equal(4, box.AGXgearBox.getGear());

        // 900 is under every 1000 bottom, so the box shifts down after its 2 s hold, ending in
        // gear 1.
        engine.RPM = 900;
        Host.Step();
        Assert.Equal(2, box.Gear());
        Host.Step(50);
        Assert.Equal(2, box.Gear()); // held for 2 s
        Host.Step(60);
        Assert.Equal(1, box.Gear());
        Host.Step(200);
        Assert.Equal(1, box.Gear());
        Assert.Equal(2, box.AGXgearBox.getGear());

        Assert.Equal(1225, box.AGXDryClutch.getTorqueCapacity(), 3);
        // Tilting uphill at zero throttle halves the clutch's torque capacity from 1225 to 612.5;
        // half throttle restores 1225.
        driveTrain.transform.rotation = Quaternion.Euler(-10, 0, 0); // uphill
        Host.Step();
        Assert.Equal(612.5, box.AGXDryClutch.getTorqueCapacity(), 3);
        driveTrain.NormalizedThrotle = 0.5f;
        Host.Step();
        Assert.Equal(1225, box.AGXDryClutch.getTorqueCapacity(), 3);
    }

    [Fact]
    public void LowProfileLeverAndManualShiftPickTheGearAndShowIt()
    {
        // Three text readouts receive the current, desired and lever gear labels.
        var texts = new List<UnityEngine.UI.Text>();
        for (int i = 0; i < 3; i++) texts.Add(new GameObject("Text").AddComponent<UnityEngine.UI.Text>());
        // gearRatios hold reverse at index 0, neutral at 1 and three forward ratios; each rpm
        // table starts with a 0 entry.
        var box = Spawn<LPR2900GearBox>(null,
            ("gearRatios", new double[] { -4, 0, 4, 3, 2 }),
            ("rpmsTopRatios", new double[] { 0, 1800, 1800, 1800 }),
            ("rpmsBottonRatios", new double[] { 0, 1000, 1000, 1000 }),
            ("automaticGears", new List<GearboxAutomaticGear> { GearboxAutomaticGear.P, GearboxAutomaticGear.R, GearboxAutomaticGear.N, GearboxAutomaticGear.D }),
            ("textCurrentGear", texts[0]), ("textDesireGear", texts[1]), ("textLeverGear", texts[2]));
        box.Initialize();
        Assert.Equal(1, box.AGXgearBox.getGear());

        // An rpm reference of 2000, above the 1800 tops, is expected to shift up once.
        box.rmpsReference = 2000;
        Host.Step(2);
        Assert.Equal(2, box.Gear()); // one up-shift until the rpm drops below the table again
        Assert.Equal("Current gear: SECOND", texts[0].text);
        Assert.Equal("Desire gear: THIRD", texts[1].text);
        Assert.Equal("Lever gear: MANUAL", texts[2].text);
        // Dropping to 1500, inside the window, and back to 2000 allows one more up-shift, to AGX
        // gear 3.
        box.rmpsReference = 1500;
        Host.Step();
        box.rmpsReference = 2000;
        Host.Step(5);
        Assert.Equal(3, box.AGXgearBox.getGear());

        box.LeverGearChanged(LPR2900GearBox.LeverGears.THIRD);
        Assert.Equal(LowProfileGearBox.Gears.THIRD, box.currentGear);
        Host.Step(5);
        Assert.Equal(3, box.AGXgearBox.getGear()); // no manual shifting off MANUAL

        // The same box, driven through its lever calls: it is in P at the start, and D followed by
        // one step down gives N.
        var queries = box;
        Assert.Equal(GearboxAutomaticGear.P, queries.GetAutomaticMode());
        queries.SetAutomaticMode(GearboxAutomaticGear.D);
        queries.ShiftAutomaticMode(-1);
        Assert.Equal(GearboxAutomaticGear.N, queries.GetAutomaticMode());
        // While blocked, a shift of 5 leaves the lever in N.
        queries.SetBlocked(true);
        queries.ShiftAutomaticMode(5);
        Assert.Equal(GearboxAutomaticGear.N, queries.GetAutomaticMode());
        Assert.Equal(GearboxType.Manual, queries.Type());
        // DesiredGearDown lowers the desired gear by one step, to SECOND here.
        box.DesiredGearDown();
        Assert.Equal(LowProfileGearBox.Gears.SECOND, box.currentDesiredGear);
    }
}
