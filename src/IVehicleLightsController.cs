using System;

/// <summary>The main vehicle's lights: ready once the vehicle is there.</summary>
public interface IVehicleLightsController
{
    bool IsReady { get; }
    event Action OnReady;
}
