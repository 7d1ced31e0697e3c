/*
 * Cargo contract: payload, fill level, and an event raised when the load changes.
 */
using System;

namespace VehicleDynamics
{
    public interface ICargo
    {
        float Payload { get; }
        float FillLevel();
        event Action OnLoadChanged;
    }
}
