/*
 * Checks once per working period whether the main vehicle started moving in D or R with the ripper
 * still low. Init enables Update only if the drive train, ripper and gearbox are all found. When
 * working state, speed and gear first line up, Update fires if LiftValue is at or below
 * _ripperAngleLimit. It then latches and ignores the ripper until IsWorking() turns false.
 */
using TellaDor.Services.Infraction;
using UnityEngine;
using Zenject;
using VehicleDynamics;
using VehicleDynamics.AGX;

namespace TellaDor.Services.Infraction
{
    public class StartOperationWithoutRaisingRippersAGXInfraction : InfractionMonobehaviour
    {
        [SerializeField]private float _speedLimit = 0.4f;
        [SerializeField]private float _ripperAngleLimit = 10.0f;
        private bool _isInfringing = false;
        
        private VehicleDynamics.IVehicleService _vehicleService;
        private DriveTrainController _driveTrainController ;

        private RipperController _ripperController;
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
            _ripperController = _vehicleService.MainVehicle.GetComponentInVehicle<RipperController>();
            _xeGearbox = _vehicleService.MainVehicle.GetComponentInVehicle<VehicleDynamics.XEGearBox>();
            // If any component is missing, this component stays disabled and uninitialized, so the
            // check never runs on that vehicle.
            if (_driveTrainController == null || _ripperController == null || _xeGearbox == null) return;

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
            
            // Example: speed 0.5 in D with LiftValue 8 fires. With LiftValue 12 nothing fires, yet
            // the latch set below still blocks a later lowering until work stops.
            if (_ripperController.LiftValue <= _ripperAngleLimit)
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
