/*
 * Drives a simple dashboard from telemetry each frame through a BasicDashboardHandler built from
 * the component's descriptor. Initialization removes the dashboard controller when the
 * "Product_Has_ObserverPanel" setting is missing or false. Otherwise it checks telemetry, either
 * right away or through a one-time OnServiceReady subscription if the service is not ready yet.
 * Once CheckTelemetry has set _initialized, Update pushes gear, retarder, RPM and velocity to the
 * handler while motor status reads 1, and otherwise turns to the handler's shutoff path.
 */
using TellaDor.Configuration;
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using UnityEngine;
using VehicleDatabase;
using VehicleDynamics;
using Zenject;

namespace TellaDor.HUD
{
    public class HCOM_PI_BasicDashboard : AbstractHComponent
    {
        [Inject]
        private IConfiguration _configuration;
        [Inject]
        private ITelemetryService _telemetryService;
        [Inject]
        private IVehicleService _vehicleService;

        private HDES_IG_BasicDashboard basicDashboardDescriptor;
        private BasicDashboardHandler basicDashboardHandler;
        private UserVehicleHelper _userVehicleHelper;
        /// <summary>
        /// Sentinel passed as the automatic gear when the IsAutomatic telemetry id is absent.
        /// </summary>
        private const int NO_GEAR = -99;
        /// <summary>
        /// Set only by CheckTelemetry, so until then Update reads no telemetry at all.
        /// </summary>
        private bool _initialized;

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            base.InitializeComponent(screen, descriptor);

            basicDashboardDescriptor = descriptor as HDES_IG_BasicDashboard;
            basicDashboardHandler = new BasicDashboardHandler(basicDashboardDescriptor);

            if (!_configuration.TryGetValue("Product_Has_ObserverPanel", out bool hasObserverPanel) || !hasObserverPanel)
            {
                basicDashboardHandler.RemoveController(false, gameObject);
            }
            else if (_telemetryService.IsServiceReady)
            {
                CheckTelemetry();
            }
            else
            {
                _telemetryService.OnServiceReady += OnServiceReady;
            }
        }

        private void OnServiceReady(IService service)
        {
            // Unsubscribes before doing the work, so this handler runs at most once per
            // subscription.
            _telemetryService.OnServiceReady -= OnServiceReady;
            CheckTelemetry();
        }

        private void CheckTelemetry()
        {
            // Cached here and read by SetGear each frame; it may be null, and SetGear checks for
            // that.
            _userVehicleHelper = _vehicleService.RemoteStaticInfo;
            if (!_telemetryService.ExistsTelemetryInfo())
            {
                basicDashboardHandler.RemoveController(false, gameObject);
            }

            _initialized = true;
        }

        public override void ShowComponent(object screenData)
        {
        }

        private void Update()
        {
            if (_initialized)
            {
                SetTelemetry();
            }
        }

        private void SetTelemetry()
        {
            
            // Only a motor status of exactly 1 counts as running; any other value goes to the
            // shutoff branch, which is skipped while the handler's _isShutoff flag is set.
            if (_telemetryService.GetValue(TelemetryId.MotorStatus) == 1)
            {
                // AutomaticGear is read only when the IsAutomatic id exists; otherwise NO_GEAR
                // (-99) is sent.
                var automaticGear = _telemetryService.ContainsId(TelemetryId.IsAutomatic)
                    ? (int) _telemetryService.GetValue(TelemetryId.AutomaticGear)
                    : NO_GEAR;
                basicDashboardHandler.SetAutomaticGear(basicDashboardDescriptor.gears, automaticGear);
                SetGear();
                SetRetarder();
                basicDashboardHandler.SetRPM(_telemetryService.GetValue(TelemetryId.RPM));
                basicDashboardHandler.SetVelocity(_telemetryService.GetValue(TelemetryId.Velocity));
                basicDashboardHandler._isShutoff = false;
            }
            else if (!basicDashboardHandler._isShutoff)
            {
                basicDashboardHandler.ShutOffDisplay();
            }
        }

        private void SetRetarder()
        {
            if (_telemetryService.ContainsId(TelemetryId.Retarder))
            {
                basicDashboardHandler.SetRetarder(true, _telemetryService.GetValue(TelemetryId.Retarder).ToString());
            }
            else
            {
                basicDashboardHandler.SetRetarder(false, string.Empty);
            }
        }

        private void SetGear()
        {
            // Vehicles whose HUD data sets usesXEGear pass the float XEGear value unrounded. All
            // others read GearShift and cast it to int, so 2.7 becomes 2.
            if (ObjectUtil.IsNotNull(_userVehicleHelper) && _userVehicleHelper.HudData.usesXEGear)
            {
                if (_telemetryService.TryGetValue(TelemetryId.XEGear, out float gear))
                {
                    if (ObjectUtil.IsNotNull(_userVehicleHelper))
                    {
                        // The helper's multiplier and lo-gear flags are passed only when the
                        // helper exists; otherwise 0 and false are sent with the same littleGear
                        // target.
                        basicDashboardHandler.SetGear(basicDashboardDescriptor.littleGear, gear, true,
                            _userVehicleHelper.HudData.multiplier, _userVehicleHelper.HudData.logear,
                            _userVehicleHelper.HudData.loPreviousGear);
                    }
                    else
                    {
                        basicDashboardHandler.SetGear(basicDashboardDescriptor.littleGear, gear, false, 0, false,
                            false);
                    }
                }
            }
            else
            {
                if (_telemetryService.TryGetValue(TelemetryId.GearShift, out float gear))
                {
                    if (ObjectUtil.IsNotNull(_userVehicleHelper))
                    {
                        basicDashboardHandler.SetGear(basicDashboardDescriptor.littleGear, (int) gear, true,
                            _userVehicleHelper.HudData.multiplier, _userVehicleHelper.HudData.logear,
                            _userVehicleHelper.HudData.loPreviousGear);
                    }
                    else
                    {
                        basicDashboardHandler.SetGear(basicDashboardDescriptor.littleGear, (int) gear, false, 0, false,
                            false);
                    }
                }
            }
        }
    }
}
