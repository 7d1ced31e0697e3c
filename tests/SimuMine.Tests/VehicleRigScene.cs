using System.Collections.Generic;
using AGXUnity;
using AGXUnity.Model;
using TellaDor.SimulatorModes;
using TellaDor.Services;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using Zenject;

/// <summary>Scenes with vehicles whose joints the tests set: a drive train to drive, the joints by name, and a grader.</summary>
public abstract class VehicleRigScene : TestScene
{
    protected class TestDriveTrain : DriveTrainController
    {
        public float Speed;
        public void Run(double rpm)
        {
            _combustionEngine = new agxDriveTrain.CombustionEngine(agxDriveTrain.CombustionEngineParameters.CarterpillarBullDozer()) { RPM = rpm };
            StartEngine(true);
        }
        public override float GetCurrentSpeed() { return Speed; }
    }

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

    protected Transform Point(Component controller, string field, Vector3 position)
    {
        var point = new GameObject(field).transform;
        point.position = position;
        Set(controller, field, point);
        return point;
    }

    /// <summary>The chassis moves forward (negative: in reverse) at a speed in km/h.</summary>
    protected static void Drive(DumperDrivetrain driveTrain, float speed)
    {
        driveTrain.GetComponent<AGXUnity.RigidBody>().LinearVelocity = driveTrain.transform.forward * speed / 3.6f;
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
        Get<agxDriveTrain.CombustionEngine>(driveTrain, "_combustionEngine").RPM = 700; // idle: the hydraulics at their rated speed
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
        vehicle.AddComponent<TestDriveTrain>().Run(700);
        hydraulicLock = vehicle.AddComponent<HydraulicLock>();
        shovel = vehicle.AddComponent<ShovelManager>();
        var excavator = vehicle.AddComponent<ExcavatorController>();
        Joints(excavator, ConstraintType.Hinge, "SwingHinge", "_boomHinge", "_stickHinge", "_bucketHinge");
        Joints(excavator, ConstraintType.Prismatic, "BoomPrismatic", "StickPrismatic", "BucketPrismatic");
        Set(excavator, "bucketRB", new GameObject("Bucket").AddComponent<AGXUnity.RigidBody>());
        Set(excavator, "_isBackhoeLoader", backhoe);
        vehicle.SetActive(true);
        Host.Step();
        return excavator;
    }
}
