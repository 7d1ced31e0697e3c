/*
 * Exposes whether rabbit mode is active; RabbitTurtleComponent implements it.
 */
namespace VehicleDynamics
{
    public interface IRabbitTurtleComponent
    {
        bool IsRabbitModeActive { get; }
    }
}
