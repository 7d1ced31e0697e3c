namespace VehicleDynamics
{
    /// <summary>A machine with a bucket.</summary>
    public interface IBucket
    {
    }
}
