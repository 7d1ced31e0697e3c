/*
 * Traction control interface in the user interface namespace; it declares no members.
 */
namespace VehicleDynamics.ComponentBasedModel.UserInterface
{
    public interface ITractionControl
    {
    }
}
