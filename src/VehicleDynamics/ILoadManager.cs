/*
 * Load manager contract exposing only the maximum load as a float.
 */
namespace VehicleDynamics
{
    public interface ILoadManager
    {
        float GetMaxLoad();
    }
}
