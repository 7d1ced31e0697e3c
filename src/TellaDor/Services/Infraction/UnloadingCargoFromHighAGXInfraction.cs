/*
 * Flags cargo unloaded while the dumper's rear stands high above the ground. On each OnUnloaded
 * from the scenery cargo manager, it casts two rays straight down from the descriptor's
 * raycastBackDumperPosition against the layers in LayerIDs. If ground is found within
 * VehicleRaycastDistance but not within UnloadRaycastDistance, the infraction is raised. Init
 * hooks the vehicle's cargo containers and subscribes to unloads once the deformable terrain
 * service is ready. After firing, further unloads are ignored until a container goes from empty to
 * loaded again.
 */
using UnityEngine;
using Zenject;

namespace TellaDor.Services.Infraction
{
    public class UnloadingCargoFromHighAGXInfraction : InfractionMonobehaviour
    {
        private Vector3 raycastDirection = Vector3.down;

        /// <summary>
        /// Raycast limit for raycast from Vehicle to Ground without cargo on Dumper.
        /// Ignore Distance.
        /// </summary>
        [SerializeField] public float VehicleRaycastDistance = 20;

        /// <summary>
        /// Raycast limit for raycast from Vehicle to Ground with cargo on Dumper.
        /// Distance From Terrain to Unload infraction.
        /// </summary>
        [SerializeField] public float UnloadRaycastDistance = 4.75f;

        /// <summary>
        /// Raycast layer ids. Defined in project settings.
        /// </summary>
        [SerializeField] public int[] LayerIDs = new[]{19};
     
        /// <summary>
        /// Set on firing and cleared only when a container fills from empty, not by a timer.
        /// </summary>
        private bool _isCooldown = false;

        private bool _isInfringing = false;
        private VehicleDynamics.IVehicleService _vehicleService;
        
        private IDeformableTerrainsOperationsService _deformableTerrainsService;
        
        private protected ISceneryCargoManager _sceneryCargoManager;
        
        protected VehicleCargoContainer[] vehicleContainers;
        
        private LayerMask layersToHit;
        private Vector3 raycastOrigin;
        private RaycastHit raycastHit;
        
        private LoadableDumperDescriptor _loadableDumperDescriptor;
        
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
            _loadableDumperDescriptor = _vehicleService.MainVehicle.GetComponentInVehicle<LoadableDumperDescriptor>();
            // Returning here leaves the component disabled and unsubscribed, a case the null
            // checks in Dispose allow for.
            if (_loadableDumperDescriptor == null || vehicleContainers ==null || vehicleContainers.Length == 0 || _deformableTerrainsService == null) return;
            foreach (var vehicleContainer in vehicleContainers)
            {
                vehicleContainer.OnCargoVariation += OnShovelCargoVariation;
            }
            if (_deformableTerrainsService.IsServiceReady) SubscribeToUnloadOperations();
            else _deformableTerrainsService.OnServiceReady += OnDeformableTerrainsServiceReady;
        }

        private void OnShovelCargoVariation(float prevCargo, float newCargo, float maxCargo)
        {
            // A fresh load from empty re-arms the check and clears IsInfringing.
            if (prevCargo == 0 && newCargo > 0)
            {
                _isCooldown = false;
                _isInfringing = false;
            }
        }

        private void OnDeformableTerrainsServiceReady(IService service)
        {
            // Removed first so a repeated ready notification cannot subscribe OnUnloaded twice.
            _deformableTerrainsService.OnServiceReady -= OnDeformableTerrainsServiceReady;
            SubscribeToUnloadOperations();
        }

        private void SubscribeToUnloadOperations()
        {
            _sceneryCargoManager = _deformableTerrainsService.GetSceneryCargoManager();
            _sceneryCargoManager.OnUnloaded += OnUnloaded;
            layersToHit = FillLayerMask(LayerIDs);
            enabled = true;
            _initialized = true;
        }
        
        private void OnUnloaded(float addedCargo, UnloadZoneContainer unloadZoneContainer)
        {
            if (_isCooldown) return;
            
            // Read at each unload, so the origin follows the dumper's current position.
            raycastOrigin = _loadableDumperDescriptor.raycastBackDumperPosition.position;
            
            // Example with the defaults: ground 8 below hits the 20 ray and misses the 4.75 ray,
            // so it fires. Ground 3 below hits both rays and nothing fires, and no ground within
            // 20 also fires nothing.
            if (Physics.Raycast(raycastOrigin, raycastDirection, out raycastHit, VehicleRaycastDistance, layersToHit))
            {
                if (!Physics.Raycast(raycastOrigin, raycastDirection, out raycastHit, UnloadRaycastDistance, layersToHit))
                {
                    _isInfringing = true;
                    _isCooldown = true;
                    FireInfractionEvent();
                }
            }
        }
        
        /// <summary>
        /// Sets bit n for each id n; for example, ids 3 and 5 give 8 | 32 = 40. An empty array
        /// gives 0, a mask that hits no layer, and ids above 31 wrap because C# masks the shift
        /// count.
        /// </summary>
        private LayerMask FillLayerMask(int[] layerIDs)
        {
            var resultMask = 0;
            foreach (var id in layerIDs)
            {
                resultMask |= (1 << id);
            }
            return (LayerMask)resultMask;
        }
        
        public override bool IsInfringing()
        {
            return _isInfringing;
        }
        
        public override void Dispose()
        {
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
