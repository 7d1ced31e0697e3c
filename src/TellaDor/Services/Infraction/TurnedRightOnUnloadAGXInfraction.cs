/*
 * Flags an unload made after the excavator swing has dropped more than SwingAngleToInfractionLimit
 * below the swing recorded at the last cargo increase. Init hooks every cargo container on the
 * main vehicle. It then subscribes to the scenery cargo manager's OnUnloaded, either at once or
 * when the deformable terrain service reports ready. The flag allows at most one event per load
 * cycle and is cleared when a container goes from empty to holding cargo.
 */
using UnityEngine;
using Zenject;

namespace TellaDor.Services.Infraction
{
    public class TurnedRightOnUnloadAGXInfraction : InfractionMonobehaviour
    {
        [SerializeField] public float SwingAngleToInfractionLimit = 30;
        
        private bool _isInfringing = false;

        private VehicleDynamics.IVehicleService _vehicleService;
        private IDeformableTerrainsOperationsService _deformableTerrainsService;
        
        private protected ISceneryCargoManager _sceneryCargoManager;
        
        private VehicleCargoContainer[] vehicleContainers;
        
        private VehicleDynamics.IExcavatorAGX iExcavatorAGX;

        private float lastSwingOnLoad;
        
        [Inject]
        private void Resolve(VehicleDynamics.IVehicleService vehicleService,
            [InjectOptional] IDeformableTerrainsOperationsService deformableTerrainsService)
        {
        
            enabled = false;
            _initialized = false;
            this._vehicleService = vehicleService;
            this._deformableTerrainsService = deformableTerrainsService;
        }
        
        public override void Init()
        {
            vehicleContainers = _vehicleService.MainVehicle.GetComponentsInVehicle<VehicleCargoContainer>();
            iExcavatorAGX = _vehicleService.MainVehicle.GetComponentInVehicle<VehicleDynamics.IExcavatorAGX>();
            // Returning here leaves the component disabled and without subscriptions, a case the
            // null checks in Dispose allow for.
            if (iExcavatorAGX == null || vehicleContainers ==null || vehicleContainers.Length == 0 || _deformableTerrainsService == null) return;
            foreach (var vehicleContainer in vehicleContainers)
            {
                vehicleContainer.OnCargoVariation += OnShovelCargoVariation;
            }
            if (_deformableTerrainsService.IsServiceReady) SubscribeToUnloadOperations();
            else _deformableTerrainsService.OnServiceReady += OnDeformableTerrainsServiceReady;
        }
        
        private void OnDeformableTerrainsServiceReady(IService service)
        {
            // Unsubscribes first so a repeated ready notification cannot add OnUnloaded twice.
            _deformableTerrainsService.OnServiceReady -= OnDeformableTerrainsServiceReady;
            SubscribeToUnloadOperations();
        }

        private void SubscribeToUnloadOperations()
        {
            _sceneryCargoManager = _deformableTerrainsService.GetSceneryCargoManager();
            _sceneryCargoManager.OnUnloaded += OnUnloaded;
            enabled = true;
            _initialized = true;
        }

        private void OnShovelCargoVariation(float prevCargo, float newCargo, float maxCargo)
        {
            // Each increase overwrites the recorded swing, so the reference is the swing at the
            // latest filling step, not the first.
            if (newCargo>prevCargo)lastSwingOnLoad = iExcavatorAGX.RawSwingValue;
            
            if (prevCargo == 0 && newCargo > 0)
            {
                _isInfringing = false;
            }
        }
        
        private void OnUnloaded(float addedCargo, UnloadZoneContainer unloadZoneContainer)
        {
            if (_isInfringing) return;

            // Example: a swing of 50 at the last load with a limit of 30 gives 20. Unloading at
            // swing 15 fires; at 25 it does not. Only a decrease is checked.
            if (lastSwingOnLoad - SwingAngleToInfractionLimit > iExcavatorAGX.RawSwingValue)
            {
                _isInfringing = true;
                FireInfractionEvent();
            }
        }
        
        public override bool IsInfringing()
        {
            return _isInfringing;
        }
        
        public override void Dispose()
        {
            // The null checks cover an Init that stopped early, and removing a handler that was
            // never added has no effect.
            if (_deformableTerrainsService != null){
                _deformableTerrainsService.OnServiceReady -= OnDeformableTerrainsServiceReady;
            }
            if (_sceneryCargoManager != null){
                _sceneryCargoManager.OnUnloaded -= OnUnloaded;
            }
            if (ObjectUtil.IsNotNull(vehicleContainers))
            {
                foreach (var vehicleCargoContainer in vehicleContainers)
                {
                    vehicleCargoContainer.OnCargoVariation -= OnShovelCargoVariation;
                }
            }
                
            
            StopAllCoroutines();
            base.Dispose();
        }
        
    }
}
