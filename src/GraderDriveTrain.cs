/// <summary>
/// Dumper drive train with an added settable normalized clutch value.
/// </summary>
public class GraderDriveTrain : DumperDrivetrain
{
    public float NormalizedClutch { get; set; }
}
