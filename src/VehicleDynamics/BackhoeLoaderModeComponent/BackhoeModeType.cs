/*
 * Two modes, Loader and Backhoe, numbered 0 and 1 in declaration order.
 */
namespace VehicleDynamics.BackhoeLoaderModeComponent
{
    public enum BackhoeModeType
    {
        Loader,
        Backhoe
    }
}
