/*
 * Cargo container bound to the main vehicle's load manager in simulation mode. Injection disables
 * the component and waits for the vehicle service's ready callback. In simulation mode that
 * callback fetches the load manager, sets the capacity, enables the component and empties the
 * cargo on each completed respawn. SetCargo refreshes the capacity from the load manager and
 * raises ratio and cargo change events.
 */
using UnityEngine;
using VehicleDynamics;
using Zenject;

public class VehicleCargoContainer : CCargoContainer
{
    bool vehiceReady = false;
    protected ILoadManager loadManager;
    private IVehicleService vehicleService;
    private TellaDor.SimulatorModes.ISimulatorModes _simulatorModes;
    
    [Inject]
    void Init(IVehicleService vehicleService, TellaDor.SimulatorModes.ISimulatorModes simulatorModes)
    {
        this.vehicleService = vehicleService;
        _simulatorModes = simulatorModes;
        enabled = false;
        vehicleService.SubscribeVehicleReady(OnVehicleReady);
    }

    protected void OnVehicleReady()
    {
        if (_simulatorModes.IsSimulationMode())
        {
            // loadManager is set only here, so SetCargo depends on this having run in simulation
            // mode.
            loadManager = vehicleService.MainVehicle.Dynamics.GetInteriorComponent<ILoadManager>();
            maxCargo = loadManager.GetMaxLoad();
            vehiceReady = true;
            enabled = true;
        
            vehicleService.OnCompletedSpawn += OnRespawn;
        }
    }

    public override void SetCargo(float newCargo)
    {
        // Unchanged values raise no events. maxCargo is refreshed before the base call so the new
        // ratio uses the current maximum load.
        if(newCargo != cargo){
            float oldRatio = ratio;
            float oldCargo = cargo;
            maxCargo = loadManager.GetMaxLoad();
            base.SetCargo(newCargo);
            OnRatioVariation(oldRatio, ratio);
            OnCargoVariation(oldCargo, cargo, maxCargo);
        }
    }

    void OnEnable()
    {
    }

    void OnRespawn()
    {
        SetCargo(0.0f);
    }
    /// <summary>
    /// Removes the respawn handler that OnVehicleReady added.
    /// </summary>
    void OnDestroy()
    {
        if (vehicleService != null)
        {
            vehicleService.OnCompletedSpawn -= OnRespawn;
        }
    }

    public delegate void RatioVariation(float previousRatio, float newRatio);

    public delegate void CargoVariation(float previousCargo, float newCargo, float maxCargo);
    public event RatioVariation OnRatioVariation = delegate { };
    public event CargoVariation OnCargoVariation = delegate { };
}
