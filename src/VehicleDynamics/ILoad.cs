namespace VehicleDynamics
{
    /// <summary>A load whose fill can be read and set (over the network).</summary>
    public interface ILoad
    {
        float LoadValueNormalized { get; }
        void SetLoadPercentage(float percentage, int currShovelID);
        int GetParamID();
    }
}
