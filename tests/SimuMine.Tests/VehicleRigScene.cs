using System.Collections.Generic;
using System.Linq;
using AGXUnity;
using AGXUnity.Model;
using TellaDor.SimulatorModes;
using TellaDor.Services;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using Zenject;

/// <summary>Scenes with vehicles whose joints the tests set: the program's drive trains to drive, the joints by name, a grader, a dozer and an excavator.</summary>
public abstract class VehicleRigScene : TestScene
{
    protected readonly Dictionary<string, Constraint> joints = new Dictionary<string, Constraint>();

    protected void Joints(Component controller, ConstraintType type, params string[] names)
    {
        foreach (var name in names)
        {
            var joint = Constraint.Create(new GameObject(name), type);
            joint.transform.SetParent(controller.transform);
            joints[name] = joint;
            Set(controller, name, joint);
        }
    }

    protected static Constraint Joint(ConstraintType type = ConstraintType.Hinge)
    {
        return Constraint.Create(new GameObject("Joint"), type);
    }

    protected static Constraint[] Joints(int count, ConstraintType type = ConstraintType.Hinge)
    {
        return Enumerable.Range(0, count).Select(i => Joint(type)).ToArray();
    }

    protected Transform Point(Component controller, string field, Vector3 position)
    {
        var point = new GameObject(field).transform;
        point.position = position;
        Set(controller, field, point);
        return point;
    }

    /// <summary>The drive train's body moves forward (negative: in reverse) at a speed in km/h.</summary>
    protected static void Drive(DriveTrainController driveTrain, float speed)
    {
        driveTrain.GetComponent<AGXUnity.RigidBody>().LinearVelocity = driveTrain.transform.forward * speed / 3.6f;
    }

    /// <summary>The built drive train's engine turns at an rpm: at idle (700) the hydraulics move at their rated speed.</summary>
    protected static void Rpm(DriveTrainController driveTrain, double rpm)
    {
        Get<agxDriveTrain.CombustionEngine>(driveTrain, "_combustionEngine").RPM = rpm;
    }

    /// <summary>The dozer's drive train on a vehicle built inactive: body, brakes, rabbit mode, its gearbox and 6 wheels a side.</summary>
    protected static DozerDriveTrain Dozer(GameObject vehicle)
    {
        var body = vehicle.AddComponent<AGXUnity.RigidBody>();
        vehicle.AddComponent<XEBrakes>();
        vehicle.AddComponent<RabbitTurtleComponent>().IsRabbitModeActive = true;
        var gearBox = vehicle.AddComponent<DozerGearBox>();
        Set(gearBox, "fGearRatios", new float[] { 3, 2, 1 });
        Set(gearBox, "rGearRatios", new float[] { 3, 2 });
        Set(gearBox, "gears", new float[] { 1, 2, 3 });
        var train = vehicle.AddComponent<DozerDriveTrain>();
        Set(train, "leftWheels", Joints(6));
        Set(train, "rightWheels", Joints(6));
        Set(train, "_bodyRigidbody", body);
        train.leftTrackAnim = new GameObject("Left").AddComponent<Animator>();
        train.rightTrackAnim = new GameObject("Right").AddComponent<Animator>();
        return train;
    }

    protected GraderController Grader(out GraderDriveTrain driveTrain, out AGXCollisionWithTerrain contact, FakeTerrainService terrains = null)
    {
        var vehicle = new GameObject("Grader");
        vehicle.SetActive(false);
        vehicle.AddComponent<ConfigurableVehicle>();
        driveTrain = vehicle.AddComponent<GraderDriveTrain>();
        Set(driveTrain, "chassis", vehicle.AddComponent<AGXUnity.RigidBody>());
        contact = vehicle.AddComponent<AGXCollisionWithTerrain>();
        var groups = vehicle.AddComponent<CollisionGroups>();
        groups.Groups.Add(new CollisionGroupEntry { Tag = "Bucket" });
        Set(contact, "objectToCheckCollision", new ScriptComponent[] { groups });
        var grader = vehicle.AddComponent<GraderController>();
        Joints(grader, ConstraintType.Hinge, "CircleRotationHinge", "ArticulationHinge", "LeftWheelSteerHinge", "RightWheelSteerHinge",
            "LeftWheelLeanHinge", "RightWheelLeanHinge", "DrawbarShiftHinge", "_moldboardTipHinge");
        Joints(grader, ConstraintType.Prismatic, "MoldboardTipPrismatic", "MoldboardSideShiftPrismatic", "LeftLiftCylinderPrismatic",
            "RightLiftCylinderPrismatic", "DrawbarShiftPrismatic", "BucketStructureRightPrismatic", "BucketStructureLeftPrismatic");
        joints["BucketStructureRightPrismatic"].GetController<RangeController>().Range = new RangeReal(0, 1);
        joints["BucketStructureLeftPrismatic"].GetController<RangeController>().Range = new RangeReal(0, 1);
        Set(grader, "_rangeMinCurve", AnimationCurve.Linear(0, 0, 1, -1));
        Set(grader, "_rangeMaxCurve", AnimationCurve.Linear(0, 1, 1, 3));
        Point(grader, "leftCornerTransform", new Vector3(-2, 0.5f, 0));
        Point(grader, "rightCornerTransform", new Vector3(2, 0.5f, 0));
        Point(grader, "groundLevelReference", Vector3.zero);
        var container = new DiContainer();
        container.Bind<IDeformableTerrainsOperationsService>().FromInstance(terrains ?? new FakeTerrainService());
        container.Inject(contact);
        vehicle.SetActive(true);
        Host.Step();
        Rpm(driveTrain, 700);
        return grader;
    }

    /// <summary>
    /// The host's solver: the shovel holds soil in its terrain, or none. Without the terrain service the shovel is first
    /// handed a terrain, as the service hands it the scene's.
    /// </summary>
    protected static void Soil(ShovelManager shovel, bool digging)
    {
        if (!shovel.IsInitialized())
        {
            var parameters = new ShovelParameters { deformableTerrainShovel = new GameObject("Shovel").AddComponent<DeformableTerrainShovel>() };
            shovel.InitializedByService(parameters, new List<DeformableTerrain> { new GameObject("Terrain").AddComponent<DeformableTerrain>() }, false, Mode.Simulator);
        }
        var soil = shovel.terrains[0].Native.getToolCollection(Get<agxTerrain.Shovel>(shovel, "_shovel")).getSoilParticleAggregate().InnerBodyParticles;
        soil.Clear();
        if (digging) soil.Add(shovel.terrains[0].GetSoilSimulationInterface().createSoilParticle());
    }

    protected ExcavatorController Excavator(out HydraulicLock hydraulicLock, out ShovelManager shovel, bool backhoe = false)
    {
        var vehicle = new GameObject("Excavator");
        vehicle.SetActive(false);
        vehicle.AddComponent<ConfigurableVehicle>();
        var body = vehicle.AddComponent<AGXUnity.RigidBody>();
        hydraulicLock = vehicle.AddComponent<HydraulicLock>();
        shovel = vehicle.AddComponent<ShovelManager>();
        var gearBox = vehicle.AddComponent<ExcavatorGearBox>();
        gearBox.minGearRatio = 1;
        gearBox.maxGearRatio = 5;
        var train = vehicle.AddComponent<ExcavatorDriveTrainWheels>();
        Set(train, "leftWheels", Joints(9));
        Set(train, "rightWheels", Joints(9));
        Set(train, "_bodyRigidbody", body);
        train.minThrottleReference = 0.2f;
        train.maxThrottleReference = 0.8f;
        train.leftTrackAnim = new GameObject("Left").AddComponent<Animator>();
        train.rightTrackAnim = new GameObject("Right").AddComponent<Animator>();
        var excavator = vehicle.AddComponent<ExcavatorController>();
        Joints(excavator, ConstraintType.Hinge, "SwingHinge", "_boomHinge", "_stickHinge", "_bucketHinge");
        Joints(excavator, ConstraintType.Prismatic, "BoomPrismatic", "StickPrismatic", "BucketPrismatic");
        Set(excavator, "bucketRB", new GameObject("Bucket").AddComponent<AGXUnity.RigidBody>());
        Set(excavator, "_isBackhoeLoader", backhoe);
        vehicle.SetActive(true);
        Host.Step();
        Rpm(train, 700);
        return excavator;
    }
}
