/*
 * When the vehicle service reports ready, this component acts only outside instructor mode and
 * only if the local CargoManager has a nonzero payload. It then finds the cargo and the main
 * vehicle's retarder, caches the retarder's torques, and rescales torque and tire friction on
 * every load change.
 */
using TellaDor.SimulatorModes;
using TellaDor.Vehicles;
using System.Collections.Generic;
using UnityEngine;
using VehicleDynamics;
using Zenject;

public class CargoAndRetarder : MonoBehaviour
{
    public float friction = .65f;
    ICargo cargo;
    IRetarder retarder;
    float maxTorque;
    float peakTorque;
    IVehicleService vs;
    ISimulatorModes simMode;
    bool initialized;

    [Inject]
    private void Inject(IVehicleService vehicleService, ISimulatorModes simulatorModes)
    {
        vs = vehicleService;
        simMode = simulatorModes;
        vehicleService.SubscribeVehicleReady(OnVehicleReady);
    }

    private void OnVehicleReady()
    {
        if (simMode.IsInstructorMode())
            return;

        cargo = gameObject.GetComponent<CargoManager>();
        // Returning here leaves initialized false, so OnDestroy does not unsubscribe.
        if (cargo.Payload == 0)
            return;

        retarder = vs.MainVehicle.Dynamics.GetInteriorComponent<IRetarder>();
        // The first vehicle exposing an ICargo replaces the CargoManager; if none does, the
        // CargoManager is kept.
        foreach (var vehicle in (IEnumerable<IUserVehicle>)vs)
        {
            ICargo vehicleCargo = vehicle.Dynamics.GetInteriorComponent<ICargo>();
            if (vehicleCargo != null)
            {
                cargo = vehicleCargo;
                break;
            }
        }

        retarder = vs.MainVehicle.Dynamics.GetInteriorComponent<IRetarder>();
        if (retarder != null && retarder.HasSettings)
        {
            // Base torques are read once, so each update scales from them instead of compounding.
            maxTorque = retarder.MaxTorque;
            peakTorque = retarder.PeakTorque;
        }
        cargo.OnLoadChanged += OnLoadChanged;
        UpdateRetarder();
        initialized = true;
    }

    private void OnLoadChanged()
    {
        UpdateRetarder();
    }

    void UpdateRetarder()
    {
        if (cargo != null && retarder != null && retarder.HasSettings)
        {
            float fillLevel = cargo.FillLevel();
            // The torque scale is 0.8 plus a fifth of the fill level; a fill of 0.5 gives 0.9.
            float mod = 0.8f + fillLevel * 20 / 100;
            retarder.MaxTorque = maxTorque * mod;
            retarder.PeakTorque = peakTorque * mod;
        }
        foreach (var vehicle in (IEnumerable<IUserVehicle>)vs)
        {
            // Lerp clamps the fill to 0..1, so empty gives 1 and full gives friction (0.65 by
            // default), applied to every wheel of every vehicle.
            var localFriction = Mathf.Lerp(1, friction, cargo.FillLevel());
            VehiclePhysics.VPTireFrictionMultiplier.SetFrictionMultiplierInAllWheels(vehicle.Dynamics.VehicleBase, localFriction);
        }
    }

    private void OnDestroy()
    {
        if (initialized)
        {
            cargo.OnLoadChanged -= OnLoadChanged;
        }
    }
}
