/*
 * Watches the main vehicle's roll each frame and raises an infraction when its absolute value
 * reaches SideInclinationThreshold, then stays quiet for CooldownTimeInSeconds. Injection stores
 * the vehicle service and disables the component; Init then looks up the inclinometer and enables
 * Update. IsInfringing stays true from firing until the cooldown ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.Infraction
{
    public class SideInclinationExceededAGXInfraction : InfractionMonobehaviour
    {
        public float CooldownTimeInSeconds = 5.0f;
        public float SideInclinationThreshold = 20.0f;
        
        private bool _isCooldown = false;

        private bool _isInfringing = false;

        private VehicleDynamics.IInclinometer _inclinometer;

        private DumperDrivetrain _dumperDriveTrainController;
        
        private VehicleDynamics.IVehicleService _vehicleService;
        
        [Inject]
        private void Construct(VehicleDynamics.IVehicleService vehicleService)
        {
            _vehicleService = vehicleService;
            // Kept disabled so Update does not run before Init has resolved the inclinometer.
            enabled = false;
        }
        
        public override void Init()
        {
            _dumperDriveTrainController = _vehicleService.MainVehicle.GetComponentInVehicle<DumperDrivetrain>();
            _inclinometer = _vehicleService.MainVehicle.GetComponentInVehicle<VehicleDynamics.IInclinometer>();
            enabled = true;
            _initialized = true;
        }

        /// <summary>
        /// Waits in real time, so the 5 second default is not stretched or paused by
        /// Time.timeScale. Both flags clear together when the wait ends.
        /// </summary>
        IEnumerator StartCoolDownTimer()
        {
            _isCooldown = true;
            yield return new WaitForSecondsRealtime(CooldownTimeInSeconds);
            _isInfringing = false;
            _isCooldown = false;
            
        }

        public override bool IsInfringing()
        {
            return _isInfringing;
        }
        
        private void Update()
        {
            if (!_initialized)
                return;

            if (_isCooldown)
                return;
            
            // Example: a roll of 21 with threshold 20 gives 21 >= 20, so it fires once, and the
            // next check only happens after the cooldown.
            if (Math.Abs(_inclinometer.Rolling)  >= SideInclinationThreshold)
            {
                _isInfringing = true;
                FireInfractionEvent();
                StartCoroutine(StartCoolDownTimer());
            }
        }

        public override void Dispose()
        {
            StopAllCoroutines();
            base.Dispose();
        }
    }
}
