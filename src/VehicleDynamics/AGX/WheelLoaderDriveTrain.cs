namespace VehicleDynamics.AGX
{
    /// <summary>The wheel loader's drive train: the four-wheel drive train that BackhoeLoaderDriveTrain holds.</summary>
    public class WheelLoaderDriveTrain : BackhoeLoaderDriveTrain
    {
    }
}
