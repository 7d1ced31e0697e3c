/*
 * Contract that exposes a readiness flag and an OnReady event.
 */
using System;

public interface IVehicleLightsController
{
    bool IsReady { get; }
    event Action OnReady;
}
