namespace VehicleDynamics
{
    /// <summary>The decelerator pedal, which lowers the engine speed.</summary>
    public interface IDeceleratorThrottle
    {
        float Decelerator { get; set; }
    }
}
