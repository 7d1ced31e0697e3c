/// <summary>The grader's drive train: a wheeled one, with the clutch pedal (0 released, 1 pressed) that its input sets.</summary>
public class GraderDriveTrain : DumperDrivetrain
{
    public float NormalizedClutch { get; set; }
}
