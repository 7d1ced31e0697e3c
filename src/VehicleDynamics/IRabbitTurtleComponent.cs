namespace VehicleDynamics
{
    /// <summary>The rabbit (fast) or turtle (slow) travel mode that the operator chooses.</summary>
    public interface IRabbitTurtleComponent
    {
        bool IsRabbitModeActive { get; }
    }
}
