using System;

namespace VehicleDynamics
{
    /// <summary>The cargo a vehicle carries: its capacity (kg) and how full it is.</summary>
    public interface ICargo
    {
        float Payload { get; }
        float FillLevel();
        event Action OnLoadChanged;
    }
}
