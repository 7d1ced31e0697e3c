/*
 * Load contract: a normalized value, a per-shovel percentage setter, and a parameter ID.
 */
namespace VehicleDynamics
{
    public interface ILoad
    {
        float LoadValueNormalized { get; }
        void SetLoadPercentage(float percentage, int currShovelID);
        int GetParamID();
    }
}
