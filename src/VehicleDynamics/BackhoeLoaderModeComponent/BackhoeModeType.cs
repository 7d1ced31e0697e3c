namespace VehicleDynamics.BackhoeLoaderModeComponent
{
    /// <summary>Which end of the backhoe loader the operator works: the front loader or the rear backhoe.</summary>
    public enum BackhoeModeType
    {
        Loader,
        Backhoe
    }
}
