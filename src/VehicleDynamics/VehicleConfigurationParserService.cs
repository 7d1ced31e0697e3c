/*
 * Configuration views resolved through Zenject. The motor settings come straight from the
 * configuration, and the user vehicle settings wrap the AGX parameters found on the main vehicle.
 */
using TellaDor.Configuration;
using UnityEngine;
using VehicleDatabase;
using Zenject;

namespace VehicleDynamics
{
    public class VehicleConfigurationParserService : IVehicleConfigurationParserService
    {
        [Inject] private IConfiguration _configuration;
        [Inject] private IVehicleService _vehicleService;

        public MotorVehicleParsedSettings MotorVehicleParsedSettings
        {
            get { return _configuration.GetSetting<MotorVehicleParsedSettings>(); }
        }

        public UserVehicleParsedSettings UserVehicle
        {
            get
            {
                // Null when there is no main vehicle, when it is not a Component, or when no
                // UserVehicleHelper lies beneath it, inactive objects included. In those cases the
                // parameters are null, and a new settings object is built on every access.
                UserVehicleHelper helper = (_vehicleService.MainVehicle as Component)?.GetComponentInChildren<UserVehicleHelper>(true);
                return new UserVehicleParsedSettings { AGXVehicleParameters = helper != null ? helper.AGXVehicleParameters : null };
            }
        }
    }
}
