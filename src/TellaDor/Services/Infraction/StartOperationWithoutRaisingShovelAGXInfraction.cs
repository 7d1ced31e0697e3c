/*
 * Checks once per working period whether the main vehicle started moving in D or R with the dozer
 * blade still low. Init enables Update only if the drive train, blade and gearbox are all found.
 * When working state, speed and gear first line up, Update fires if LiftValue is at or below
 * _shovelAngleLimit. It then latches and ignores the blade until IsWorking() turns false.
 */
using TellaDor.Services.Infraction;
using VehicleDynamics.AGX;
using Zenject;
using UnityEngine;
using VehicleDynamics;

namespace TellaDor.Services.Infraction
{
    public class StartOperationWithoutRaisingShovelAGXInfraction : InfractionMonobehaviour
    {
        [SerializeField]private float _speedLimit = 0.4f;
        [SerializeField]private float _shovelAngleLimit = 5f;
        private bool _isInfringing = false;
        
        private VehicleDynamics.IVehicleService _vehicleService;
        private DriveTrainController _driveTrainController ;

        private DozerBladeController _dozerBladeController;
        private VehicleDynamics.XEGearBox _xeGearbox;
        
        private bool _drivingPastConditions;
        
        [Inject]
        private void Resolve(IVehicleService vehicleService)
        {
      
            enabled = false;
            _initialized = false;
            this._vehicleService = vehicleService;
            
        }
        
        public override void Init()
        {
            _driveTrainController = _vehicleService.MainVehicle.GetComponentInVehicle<DriveTrainController>();
            _dozerBladeController = _vehicleService.MainVehicle.GetComponentInVehicle<DozerBladeController>();
            _xeGearbox = _vehicleService.MainVehicle.GetComponentInVehicle<VehicleDynamics.XEGearBox>();
            // If any component is missing, this component stays disabled and uninitialized, so the
            // check never runs on that vehicle.
            if (_driveTrainController == null || _dozerBladeController == null || _xeGearbox == null) return;

            enabled = true;
            _initialized = true;
        }
        
        private void Update()
        {
            if (!_initialized) return;
            
            // While latched, only a stop of the working state clears the latch and IsInfringing,
            // which re-arms the check for the next start.
            if (_drivingPastConditions)
            {
                if (_driveTrainController.IsWorking() == false)
                {
                    _drivingPastConditions = false;
                    _isInfringing = false;
                }
                return;
            }
            
            if (_driveTrainController.IsWorking() == false) return;
            if (_driveTrainController.GetCurrentSpeed() < _speedLimit) return;
            if (_xeGearbox.GetAutomaticMode() != GearboxAutomaticGear.D && _xeGearbox.GetAutomaticMode() != GearboxAutomaticGear.R) return;
            
            // Example: speed 0.6 in R with LiftValue 3 fires. With LiftValue 7 nothing fires, yet
            // the latch set below still blocks a later lowering until work stops.
            if (_dozerBladeController.LiftValue <= _shovelAngleLimit)
            {
                _isInfringing = true;
                FireInfractionEvent();

            }
            _drivingPastConditions=true;
        }

        public override bool IsInfringing()
        {
            return _isInfringing;
        }
        
        public override void Dispose()
        {
            StopAllCoroutines();
            base.Dispose();
        }
        
    }
}
