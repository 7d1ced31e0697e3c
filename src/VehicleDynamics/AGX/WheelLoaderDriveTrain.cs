/*
 * Drive train inheriting everything from BackhoeLoaderDriveTrain and adding nothing of its own.
 */
namespace VehicleDynamics.AGX
{
    public class WheelLoaderDriveTrain : BackhoeLoaderDriveTrain
    {
    }
}
