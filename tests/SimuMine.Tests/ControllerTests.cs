/*
 * Tests for the excavator and grader arm controllers. Each test builds a rig from the base scene,
 * writes joint angles and normalized commands, and advances with Host.Step. It then reads back the
 * target-speed, lock and range controllers on the named joints, along with the controller's own
 * readouts. The expected speeds and angles are fixed numbers, so changing a gain, ramp or limit
 * shows up here as a failed equality to five or three decimals. The final test checks SimpleBrake
 * on its own, without a rig.
 */
using System.Collections.Generic;
using AGXUnity;
using AGXUnity.Model;
using TellaDor.Services;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using Xunit;
using Zenject;

public class ControllerTests : VehicleRigScene
{
    /// <summary>
    /// Writes the constraint's native angle directly, so the next step or readout sees that
    /// position as if the joint had moved there.
    /// </summary>
    private void Angle(string joint, double angle) { joints[joint].Native.Angle = angle; }
    private TargetSpeedController Speed(string joint) { return joints[joint].GetController<TargetSpeedController>(); }
    private LockController Lock(string joint) { return joints[joint].GetController<LockController>(); }

    // ---------------------------------------------------------------- excavator

    [Fact]
    public void ExcavatorArmCommandsDriveTheJointsOrLockThem()
    {
        // The rig starts with the boom held by its lock controller before any command arrives.
        var excavator = Excavator(out var hydraulicLock, out _);
        Assert.True(Lock("BoomPrismatic").Enable);
        // Narrows the boom range so that 0.3 is its upper end; the second half of the test drives
        // the boom to exactly that value.
        joints["BoomPrismatic"].GetController<RangeController>().Range = new RangeReal(-1, 0.3f);
        Angle("BoomPrismatic", 0.1);
        Angle("StickPrismatic", 0.4);
        excavator.NormalizedSwingSpeedCmd = -1;
        excavator.NormalizedBoomSpeedCmd = 0.5f;
        excavator.NormalizedStickSpeedCmd = 0.5f;
        excavator.NormalizedBucketSpeedCmd = -0.5f;
        // At the rig's rest rpm these commands give a swing of -1 → -0.2, a boom of 0.5 → 2 and a
        // stick of 0.5 → 3; driving a joint also releases its lock.
        Host.Step();
        Assert.Equal(-0.2f, Speed("SwingHinge").Speed, 5);
        Assert.Equal(2f, Speed("BoomPrismatic").Speed, 5);
        Assert.Equal(3f, Speed("StickPrismatic").Speed, 5);
        Assert.False(Lock("BoomPrismatic").Enable);
        Assert.True(excavator.IsBoomActive);
        Assert.True(Lock("BucketPrismatic").Enable); // the sign changed from rest: held one frame
        Host.Step();
        // One frame later the bucket's -0.5 command has turned into a speed of -0.4.
        Assert.Equal(-0.4f, Speed("BucketPrismatic").Speed, 5);

        Angle("BoomPrismatic", 0.3); // the boom reaches the end of its range
        excavator.NormalizedStickSpeedCmd = -0.5f; // and the stick reverses
        Host.Step();
        // The boom at its range end is locked at its current position 0.3 rather than being driven
        // further.
        Assert.True(Lock("BoomPrismatic").Enable);
        Assert.Equal(0.3f, Lock("BoomPrismatic").Position, 5);
        // The stick command reversed from +0.5 to -0.5, so this frame locks the stick where it
        // stands (0.4), as with the bucket's sign change above.
        Assert.True(Lock("StickPrismatic").Enable);
        Assert.Equal(0.4f, Lock("StickPrismatic").Position, 5);
        Assert.False(excavator.IsStickActive);

        Rpm(excavator.GetComponent<DriveTrainController>(), 1400); // twice the idle rpm
        excavator.NormalizedSwingSpeedCmd = 0;
        Host.Step();
        // A zero swing command locks the hinge.
        Assert.True(Lock("SwingHinge").Enable);
        excavator.NormalizedSwingSpeedCmd = 1;
        Host.Step();
        // At twice the idle rpm a full swing gives 0.4, where -1 gave -0.2 at the start, so the
        // swing speed here scales with engine rpm.
        Assert.Equal(0.4f, Speed("SwingHinge").Speed, 5);
    }

    [Fact]
    public void NothingMovesWhileHydraulicallyLockedOrOutOfExcavatorMode()
    {
        var excavator = Excavator(out var hydraulicLock, out _);
        // With the hydraulic lock on, a full swing command must neither enable the speed
        // controller nor release the lock.
        hydraulicLock.IsLocked = true;
        excavator.NormalizedSwingSpeedCmd = 1;
        Host.Step();
        Assert.True(excavator.IsHydraulicLocked());
        Assert.True(Lock("SwingHinge").Enable);
        Assert.False(Speed("SwingHinge").Enable);
        hydraulicLock.IsLocked = false;
        // Unlocking takes effect on the next step: the controller's HydraulicLock flag clears and
        // the swing speed controller is enabled again.
        Host.Step();
        Assert.False(excavator.HydraulicLock);
        Assert.True(Speed("SwingHinge").Enable);

        // The same rig in backhoe form does not have excavator mode enabled, so the swing stays
        // locked despite a full command.
        Host.Clear();
        var backhoe = Excavator(out _, out _, backhoe: true);
        backhoe.NormalizedSwingSpeedCmd = 1;
        Host.Step();
        Assert.False(backhoe.ExcavatorModeEnabled);
        Assert.True(Lock("SwingHinge").Enable);
    }

    [Fact]
    public void ExcavatorReadoutsFollowTheJoints()
    {
        var excavator = Excavator(out _, out _);
        // The angles are written in radians and read back in degrees.
        Angle("SwingHinge", 7);
        Angle("_boomHinge", -1);
        Angle("_bucketHinge", 2);
        // SwingHinge 7 rad is 401.0704°, which RawSwingValue reports unchanged; SwingValue
        // subtracts 360 to give 41.0704.
        Assert.Equal(41.0704f, excavator.SwingValue, 3);
        Assert.Equal(401.0704f, excavator.RawSwingValue, 3);
        // The boom hinge at -1 rad reads +57.2958° and the bucket hinge at 2 rad reads -114.5916°,
        // so both readouts flip the sign of the degree value.
        Assert.Equal(57.2958f, excavator.BoomValue, 3);
        Assert.Equal(-114.5916f, excavator.BucketValue, 3);
        Assert.Equal(-114.59f, excavator.BucketHorizAngle, 3);
        // With the bucket at -114.59° it counts as in the unloading position but not as unloading;
        // moving it to -0.5 rad reverses both flags.
        Assert.True(excavator.IsUnloadingPosition);
        Assert.False(excavator.IsUnloading);
        Angle("_bucketHinge", -0.5);
        Assert.True(excavator.IsUnloading);
        Assert.False(excavator.IsUnloadingPosition);
    }

    [Fact]
    public void ExcavatorDigsWhileTheShovelDigsAndTheBucketTurns()
    {
        var excavator = Excavator(out _, out var shovel);
        // Switches on the threshold check that the digging flag depends on in this test.
        Set(excavator, "shouldCheckAboveThreshold", true);
        var bucket = Get<AGXUnity.RigidBody>(excavator, "bucketRB");
        Soil(shovel, true);
        // Digging needs both soil on the shovel and a bucket turn rate above the threshold: 0.5
        // counts, 0.05 does not, and 0.5 without soil does not.
        bucket.AngularVelocity = new Vector3(0.5f, 0, 0);
        Host.Step();
        Assert.True(excavator.IsExcavatorDigging);
        bucket.AngularVelocity = new Vector3(0.05f, 0, 0);
        Host.Step();
        Assert.False(excavator.IsExcavatorDigging);
        bucket.AngularVelocity = new Vector3(0.5f, 0, 0);
        Soil(shovel, false);
        Host.Step();
        Assert.False(excavator.IsExcavatorDigging);
    }

    // ---------------------------------------------------------------- grader

    [Fact]
    public void GraderBladeTipsShiftsAndTurnsUnlessInFullContact()
    {
        var grader = Grader(out _, out _);
        grader.NormalizedMoldboardTipSpeedCmd = 1;
        grader.NormalizedMoldboardSideShiftSpeedCmd = 0.5f;
        grader.NormalizedCircleRotationSpeedCmd = 0.5f;
        // Twenty steps let the ramped speeds reach their targets: a tip of 1 → 0.2, a side shift
        // of 0.5 → 2 and a circle rotation of 0.5 → 3.
        Host.Step(20);
        Assert.Equal(0.2f, Speed("MoldboardTipPrismatic").Speed, 5);
        Assert.Equal(2f, Speed("MoldboardSideShiftPrismatic").Speed, 5);
        Assert.Equal(3f, Speed("CircleRotationHinge").Speed, 5);
        Assert.True(grader.IsCircleRotationActive);
        Host.Step();
        Assert.Equal(3f, Speed("CircleRotationHinge").Speed, 5); // the ramp stops at the commanded speed

        // Lowering one blade corner below the others still leaves the circle free to rotate.
        Get<Transform>(grader, "leftCornerTransform").position = new Vector3(-2, -1, 0);
        Host.Step();
        Assert.True(Speed("CircleRotationHinge").Enable); // one corner down is not full contact
        Get<Transform>(grader, "rightCornerTransform").position = new Vector3(2, -1, 0);
        Host.Step();
        // With both corners down the blade is in full contact, which locks the circle rotation and
        // clears its active flag.
        Assert.True(grader.IsBladeInFullContact());
        Assert.True(Lock("CircleRotationHinge").Enable);
        Assert.False(grader.IsCircleRotationActive);
    }

    [Fact]
    public void GraderLinkBarSetsTheLiftRangesAndReleasedDrivesTheStructure()
    {
        var grader = Grader(out _, out _);
        // The link-bar position read back matches right minus left in both cases tested: 0.7 − 0.2
        // = 0.5 here, and 1 − 0 = 1 further down.
        Angle("BucketStructureRightPrismatic", 0.2);
        Angle("BucketStructureLeftPrismatic", 0.7);
        Host.Step();
        Assert.Equal(0.5f, grader.LinkBarPosition, 5);
        var range = joints["LeftLiftCylinderPrismatic"].GetController<RangeController>().Range;
        // Both lift cylinders share one RangeReal instance, so setting it once moves both limits
        // to -0.2…1.4 for this link-bar position.
        Assert.Same(range, joints["RightLiftCylinderPrismatic"].GetController<RangeController>().Range);
        Assert.Equal(-0.2f, range.Min, 4);
        Assert.Equal(1.4f, range.Max, 4);

        grader.NormalizedLeftLiftCylinderCmd = 0.4f;
        Host.Step();
        // A left lift command of 0.4 gives a speed of 0.2, while the drawbar shift stays unlocked.
        Assert.Equal(0.2f, Speed("LeftLiftCylinderPrismatic").Speed, 5);
        Assert.False(Lock("DrawbarShiftPrismatic").Enable);

        grader.NormalizedLeftLiftCylinderCmd = 0;
        // With the link bar released, the right lift command of 0.6 also drives the bucket
        // structure at -0.3 and the drawbar at 0.3, alongside the cylinder's own 0.3.
        grader.ReleaseLinkBar = true;
        grader.NormalizedRightLiftCylinderCmd = 0.6f;
        Host.Step(3);
        Assert.Equal(-0.3f, Speed("BucketStructureRightPrismatic").Speed, 5);
        Assert.Equal(0.3f, Speed("DrawbarShiftPrismatic").Speed, 5);
        Assert.Equal(0.3f, Speed("RightLiftCylinderPrismatic").Speed, 5);

        Angle("BucketStructureRightPrismatic", 0);
        Angle("BucketStructureLeftPrismatic", 1);
        Host.Step(2); // the link bar at its end: the drawbar locks
        Assert.Equal(1f, grader.LinkBarPosition);
        Assert.True(Lock("DrawbarShiftPrismatic").Enable);
    }

    [Fact]
    public void GraderArticulatesWithAutoCentreSteersAndLeans()
    {
        var grader = Grader(out _, out _);
        // After three steps the articulation command of 0.5 has ramped to a hinge speed of 0.4.
        grader.NormalizedArticulationCmd = 0.5f;
        Host.Step(3);
        Assert.Equal(0.4f, Speed("ArticulationHinge").Speed, 5);
        Angle("ArticulationHinge", 0.2);
        grader.NormalizedArticulationCmd = 0;
        // Auto-centre with no articulation command switches the hinge from speed control to a lock
        // at position 0, even though the hinge stands at 0.2.
        grader.NormalizedArticulationAutoCenterCmd = true;
        Host.Step();
        Assert.False(Speed("ArticulationHinge").Enable);
        Assert.True(Lock("ArticulationHinge").Enable);
        Assert.Equal(0f, Lock("ArticulationHinge").Position);

        // Steering sets both wheel steer locks to 0.2 for a command of 0.4 and leaves their speed
        // controllers off; a lean of -1 drives both lean hinges at -0.5.
        grader.NormalizedSteer = 0.4f;
        grader.NormalizedFrontWheelsLeanCmd = -1;
        Host.Step(3);
        Assert.Equal(0.2f, Lock("LeftWheelSteerHinge").Position, 5);
        Assert.Equal(0.2f, Lock("RightWheelSteerHinge").Position, 5);
        Assert.False(Speed("LeftWheelSteerHinge").Enable);
        Assert.Equal(-0.5f, Speed("LeftWheelLeanHinge").Speed, 5);
        Assert.Equal(-0.5f, Speed("RightWheelLeanHinge").Speed, 5);
    }

    [Fact]
    public void GraderReadoutsAndBladeDiggingWhileDrivingForwardInTheTerrain()
    {
        var terrains = new FakeTerrainService();
        // Two deformable terrains are registered so the blade can stay in contact with one while
        // leaving the other.
        terrains.Terrains.Add(new GameObject("Terrain").AddComponent<DeformableTerrain>());
        terrains.Terrains.Add(new GameObject("Mound").AddComponent<DeformableTerrain>());
        var grader = Grader(out var driveTrain, out var contact, terrains);
        Angle("_moldboardTipHinge", 0.5);
        Angle("LeftWheelLeanHinge", -0.25);
        // The tip hinge at 0.5 rad and the lean hinge at -0.25 rad both read back as negated
        // degrees: -28.6479 and 14.3239.
        Assert.Equal(-28.6479f, grader.MoldboardTipValue, 3);
        Assert.Equal(14.3239f, grader.LeanValue, 3);

        terrains.Ready();
        var blade = grader.GetComponent<CollisionGroups>();
        Simulation.Instance.ContactCallbacks.AddContact(blade, terrains.Terrains[0]);
        Host.Step();
        // The blade touches the terrain but the grader is standing still, so it is not digging
        // until it drives forward.
        Assert.False(grader.IsBladeDigging); // standing still
        Drive(driveTrain, 5);
        Assert.True(grader.IsBladeDigging);
        Assert.True(contact.ContactHasTag("Bucket"));
        Assert.False(contact.ListHasTag("Ripper"));
        Simulation.Instance.ContactCallbacks.AddContact(blade, terrains.Terrains[1]);
        Host.Step();
        // Removing the first contact leaves the mound contact, so digging continues; only after
        // both are removed does the contact flag clear.
        Simulation.Instance.ContactCallbacks.RemoveContact(blade, terrains.Terrains[0]);
        Assert.True(grader.IsBladeDigging); // still in the mound
        Simulation.Instance.ContactCallbacks.RemoveContact(blade, terrains.Terrains[1]);
        Assert.False(contact.inContact);
        Assert.False(grader.IsBladeDigging);
    }

    [Fact]
    public void GraderProximityChecksOfTheLadderAndTheWheels()
    {
        var grader = Grader(out _, out _);
        // The ladder check passes with the cabin pivot 0.5 from the bucket pivot and fails at 0.7;
        // the wheel check passes at 0.9 and fails at 1.1. The right-side points stay far apart
        // throughout.
        Point(grader, "leftBucketPivot", Vector3.zero);
        var cabin = Point(grader, "leftCabinPivot", new Vector3(0, 0, 0.5f));
        Point(grader, "rightBucketPivot", new Vector3(10, 0, 0));
        Point(grader, "rightCabinPivot", new Vector3(20, 0, 0));
        var wheel = Point(grader, "leftFrontWheel", new Vector3(0, 0, 0.9f));
        Point(grader, "rightFrontWheel", new Vector3(20, 0, 0));
        Assert.True(grader.CheckCollisionWithLadder());
        Assert.True(grader.CheckCollisionWithWheel());
        cabin.position = new Vector3(0, 0, 0.7f);
        wheel.position = new Vector3(0, 0, 1.1f);
        Assert.False(grader.CheckCollisionWithLadder());
        Assert.False(grader.CheckCollisionWithWheel());
    }

    [Fact]
    public void SimpleBrakeTorqueScalesWithThePedal()
    {
        var brake = new VehicleDynamics.Components.SimpleBrake();
        // A half pedal gives a brake torque of 500.
        Assert.Equal(500f, brake.doBrake(0.5f));
    }
}
