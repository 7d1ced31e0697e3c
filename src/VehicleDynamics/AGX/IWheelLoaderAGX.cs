/*
 * Interface in the AGX vehicle namespace; it declares no members.
 */
namespace VehicleDynamics.AGX
{
    public interface IWheelLoaderAGX
    {
    }
}
