/*
 * Checks that infraction detectors report the trainee vehicle's rule breaks, each with a running
 * count per kind. Each test builds an inactive vehicle and adds the controllers, joints, cargo
 * parts and detectors it needs. It then starts the scene context and poses the vehicle, shifts
 * gears or moves cargo while stepping the host. Finally it compares the shared infractions list
 * with the reports it expects, in order. Detectors are hooked up as they are created, before the
 * context starts, so every report they raise lands in that list.
 */
using System.Collections.Generic;
using AGXUnity;
using TellaDor.Services;
using TellaDor.Services.Infraction;
using TellaDor.Vehicles;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.Sensor;
using Xunit;
using Zenject;

public class InfractionTests : VehicleRigScene
{
    /// <summary>
    /// Filled by the Detector handlers in report order. xUnit makes a new instance of the class for
    /// each test, so each test starts with it empty.
    /// </summary>
    private readonly List<string> infractions = new List<string>();

    /// <summary>The trainee's vehicle, built inactive: it is made active as the scene starts.</summary>
    private static GameObject Vehicle()
    {
        // While inactive, the components added here and by the test do not start; Start activates
        // the vehicle once they are all in place.
        var vehicle = new GameObject("UserVehicle");
        vehicle.SetActive(false);
        vehicle.AddComponent<UserVehicle>();
        vehicle.AddComponent<ConfigurableVehicle>();
        return vehicle;
    }

    /// <summary>A detector in the scene; the infractions it tells are recorded.</summary>
    private void Detector<T>() where T : InfractionMonobehaviour
    {
        // The count is the detector's running total for its kind, so a second front-tilt report
        // reads "FrontInclinationExceededAGXInfraction 2".
        new GameObject(typeof(T).Name).AddComponent<T>().OnInfraction += infraction => infractions.Add(infraction.LocutionKey + " " + infraction.Count);
    }

    private static SceneContext Start(GameObject vehicle, string settings = "")
    {
        // The vehicle is activated before the context starts; any extra settings are appended
        // after the simulator-mode and AGX lines, and the empty default adds nothing.
        vehicle.SetActive(true);
        return StartContext("SimMode=Simulator\nAlgorix_Enabled=true\n" + settings);
    }

    [Fact]
    public void TiltingPastTheLimitIsAnInfractionAgainOnlyAfterTheCoolDown()
    {
        var vehicle = Vehicle();
        vehicle.AddComponent<SensorControllerComponent>();
        Detector<FrontInclinationExceededAGXInfraction>();
        Detector<SideInclinationExceededAGXInfraction>();
        Start(vehicle);

        // A pitch of 19.9° reports nothing while 20.5° is reported, so the front limit lies
        // between the two.
        vehicle.transform.rotation = Quaternion.Euler(19.9f, 0, 0);
        Host.Step();
        Assert.Empty(infractions);
        vehicle.transform.rotation = Quaternion.Euler(20.5f, 0, 0);
        Host.Step();
        // Four seconds on, the tilt still holds, yet only the first report has come: the cool-down
        // has not ended.
        Host.Frame(4f);
        Assert.Equal(new[] { "FrontInclinationExceededAGXInfraction 1" }, infractions);
        // After 5.1 s in all, the next step reports the same tilt again with count 2.
        Host.Frame(1.1f);
        Host.Step();
        // A roll of -25° is judged by the side detector, which gives its own first report.
        vehicle.transform.rotation = Quaternion.Euler(0, 0, -25);
        Host.Step();
        Assert.Equal(new[] { "FrontInclinationExceededAGXInfraction 1", "FrontInclinationExceededAGXInfraction 2", "SideInclinationExceededAGXInfraction 1" }, infractions);
    }

    [Fact]
    public void DozerMovingOffWithALoweredToolIsAnInfractionOnceAMoveOff()
    {
        var vehicle = Vehicle();
        var driveTrain = Dozer(vehicle);
        Joints(vehicle.AddComponent<RipperController>(), ConstraintType.Hinge, "liftHinge");
        joints["liftHinge"].Native.Angle = -0.2; // raised 11.5°, above the rippers' 10°
        Joints(vehicle.AddComponent<DozerBladeController>(), ConstraintType.Hinge, "liftHinge");
        joints["liftHinge"].Native.Angle = -0.08; // raised 4.6°, not above the blade's 5°
        // With the rippers above their 10° and the blade below its 5°, only the blade detector is
        // expected to report.
        Detector<StartOperationWithoutRaisingRippersAGXInfraction>();
        Detector<StartOperationWithoutRaisingShovelAGXInfraction>();
        Start(vehicle);
        Host.Step(); // the vehicle starts: its drive train builds the engine and starts the gearbox
        driveTrain.StartEngine(true);

        var gearbox = vehicle.GetComponent<DozerGearBox>();
        gearbox.SetFMode();
        Drive(driveTrain, 0.3f); // the speed is read to a tenth of a km/h: the last below the 0.4 limit
        Host.Step();
        // 0.4 km/h reaches the limit, so moving off with the blade low is reported; three more
        // steps at that speed add nothing.
        Drive(driveTrain, 0.4f);
        Host.Step(3);
        // Selecting reverse is not a new move-off: the list still holds a single report.
        gearbox.SetRMode();
        Host.Step();
        Assert.Equal(new[] { "StartOperationWithoutRaisingShovelAGXInfraction 1" }, infractions);
    }

    [Fact]
    public void GraderEngagingFirstGearUnsafelyIsAnInfraction()
    {
        var vehicle = Vehicle();
        var driveTrain = vehicle.AddComponent<GraderDriveTrain>();
        var chassis = vehicle.AddComponent<AGXUnity.RigidBody>();
        // The chassis body carries the velocity that makes the last shift unsafe.
        Set(driveTrain, "chassis", chassis);
        var gearbox = vehicle.AddComponent<XEGearBox>();
        // Three forward and two reverse ratios give the gearbox gears to engage in F and R.
        Set(gearbox, "fGearRatios", new float[] { 3, 2, 1 });
        Set(gearbox, "rGearRatios", new float[] { 3, 2 });
        Detector<UnsafeGearShiftInfraction>();
        Start(vehicle);
        Host.Step(); // the vehicle starts: its drive train starts the gearbox, in N

        // Engaging F while stopped with the clutch pressed is the safe case and reports nothing.
        driveTrain.NormalizedClutch = 1;
        gearbox.SetFMode(); // stopped, clutch pressed
        Host.Step();
        gearbox.SetNMode();
        Host.Step();
        // Engaging R with the clutch released is the first unsafe shift.
        driveTrain.NormalizedClutch = 0;
        gearbox.SetRMode(); // clutch released
        Host.Step();
        gearbox.SetNMode();
        Host.Step();
        // With the clutch pressed but the chassis moving, engaging F is the second unsafe shift.
        driveTrain.NormalizedClutch = 1;
        chassis.LinearVelocity = new Vector3(0, 0, 0.2f); // 0.72 km/h
        gearbox.SetFMode();
        Host.Step();
        Assert.Equal(new[] { "UnsafeGearShiftInfraction 1", "UnsafeGearShiftInfraction 2" }, infractions);
    }

    /// <summary>A simulation scene with the AGX terrain service and an unload zone; the vehicle carries cargo.</summary>
    private UnloadZoneContainer CargoScene(GameObject vehicle, out VehicleCargoContainer cargo)
    {
        // Adds a deformable terrain with its AGX service, the loading manager, the vehicle's cargo
        // container and an unload zone. The zone's 100000 capacity stays far above the at most 250
        // the tests unload.
        TerrainTests.UnityTerrain(0).gameObject.AddComponent<AGXUnity.Model.DeformableTerrain>();
        TerrainTests.Service<TellaDor.Services.DeformableTerrains.DeformableTerrainAGXService>();
        vehicle.AddComponent<CargoTests.LoadManager>();
        cargo = vehicle.AddComponent<VehicleCargoContainer>();
        var zone = new GameObject("Zone").AddComponent<UnloadZoneContainer>();
        zone.zoneMaxCargo = 100000;
        return zone;
    }

    [Fact]
    public void ExcavatorSwingingRightBeforeUnloadingIsAnInfraction()
    {
        var vehicle = TerrainTests.Vehicle().gameObject;
        var excavator = vehicle.AddComponent<ExcavatorController>();
        Joints(excavator, ConstraintType.Hinge, "SwingHinge", "_boomHinge", "_stickHinge", "_bucketHinge");
        Joints(excavator, ConstraintType.Prismatic, "BoomPrismatic", "StickPrismatic", "BucketPrismatic");
        Set(excavator, "bucketRB", new GameObject("Bucket").AddComponent<AGXUnity.RigidBody>());
        var zone = CargoScene(vehicle, out var cargo);
        Detector<TurnedRightOnUnloadAGXInfraction>();
        StartContext("SimMode=Simulator\n" + TerrainTests.Settings);

        joints["SwingHinge"].Native.Angle = 1.0; // 57.3°
        cargo.SetCargo(100);
        joints["SwingHinge"].Native.Angle = 0.7; // 40.1°: less than 30° to the right
        zone.SetCargo(50);
        Assert.Empty(infractions);
        // From the 57.3° held at loading this is 34.4° to the right, past 30°, so this unload is
        // reported.
        joints["SwingHinge"].Native.Angle = 0.4; // 22.9°
        zone.SetCargo(100);
        Assert.Equal(new[] { "TurnedRightOnUnloadAGXInfraction 1" }, infractions);
    }

    [Fact]
    public void DumperUnloadingFromHighAboveTheGroundIsAnInfraction()
    {
        var vehicle = TerrainTests.Vehicle().gameObject;
        var back = Child(vehicle.transform, "BedBack").transform;
        vehicle.AddComponent<LoadableDumperDescriptor>().raycastBackDumperPosition = back;
        var zone = CargoScene(vehicle, out var cargo);
        Detector<UnloadingCargoFromHighAGXInfraction>();
        StartContext("SimMode=Simulator\n" + TerrainTests.Settings);
        Physics.AddGroundPlane(0, 19);

        // At 4.7 m above the ground, the unload of 50 reports nothing.
        back.position = new Vector3(0, 4.7f, 0);
        zone.SetCargo(50);
        back.position = new Vector3(0, 21, 0); // no ground within 20 m
        // With no ground found under the bed, this unload reports nothing either.
        zone.SetCargo(100);
        // At 4.8 m the bed is too high: the unload of 150 is the first report.
        back.position = new Vector3(0, 4.8f, 0);
        zone.SetCargo(150);
        zone.SetCargo(200); // cooling down until the bed is loaded again
        // Loading the bed again ends the cool-down, so the unload of 250 is the second report.
        cargo.SetCargo(100);
        zone.SetCargo(250);
        Assert.Equal(new[] { "UnloadingCargoFromHighAGXInfraction 1", "UnloadingCargoFromHighAGXInfraction 2" }, infractions);
    }

    [Fact]
    public void InfractionServiceRunsWithTheExercise()
    {
        var vehicle = Vehicle(); // an excavator and a dumper in a scene with no terrain service: no unloads to watch
        var excavator = vehicle.AddComponent<ExcavatorController>();
        Joints(excavator, ConstraintType.Hinge, "SwingHinge", "_boomHinge", "_stickHinge", "_bucketHinge");
        Joints(excavator, ConstraintType.Prismatic, "BoomPrismatic", "StickPrismatic", "BucketPrismatic");
        Set(excavator, "bucketRB", new GameObject("Bucket").AddComponent<AGXUnity.RigidBody>());
        vehicle.AddComponent<LoadableDumperDescriptor>().raycastBackDumperPosition = vehicle.transform;
        vehicle.AddComponent<CargoTests.LoadManager>();
        vehicle.AddComponent<VehicleCargoContainer>();
        Detector<TurnedRightOnUnloadAGXInfraction>();
        Detector<UnloadingCargoFromHighAGXInfraction>();
        // The service turns ready once the context has started with this vehicle.
        var service = Start(vehicle).Container.Resolve<IInfractionService>();
        Assert.True(service.IsServiceReady);

        // Ending the exercise through the orchestrator is expected to turn the service off again.
        Object.FindObjectOfType<SceneContext>().Container.Resolve<IOrchestrator>().InvokeEndExercise();
        Assert.False(service.IsServiceReady);
    }
}
