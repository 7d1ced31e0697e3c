/*
 * Flags a lever shift from N to F or R on the grader while the gearbox reports gear 1 and the
 * vehicle is either still moving above STOPPED_THRESHOLD or has its clutch at exactly 0. Update
 * compares the lever with the one seen in the last frame and re-evaluates IsInfringing only on a
 * change, so the flag keeps its value between shifts.
 */
using TellaDor.Services.Infraction;
using UnityEngine;
using Zenject;
using VehicleDynamics;
using VehicleDynamics.AGX;

namespace TellaDor.Services.Infraction
{
    public class UnsafeGearShiftInfraction : InfractionMonobehaviour
    {
        [SerializeField]
        private float STOPPED_THRESHOLD = 0.7f;
        
        private bool _isInfringing = false;

        private VehicleDynamics.IVehicleService _vehicleService;
        private GraderDriveTrain graderDriveTrain;
        private VehicleDynamics.XEGearBox gearBox;
        private XEGearBox.LeverGears lastGear;
        
        [Inject]
        private void Resolve(VehicleDynamics.IVehicleService vehicleService)
        {
            enabled = false;
            _initialized = false;
            this._vehicleService = vehicleService;
        }

        public override void Init()
        {
            graderDriveTrain = _vehicleService.MainVehicle.GetComponentInVehicle<GraderDriveTrain>();
            gearBox = _vehicleService.MainVehicle.GetComponentInVehicle<VehicleDynamics.XEGearBox>();
            if (graderDriveTrain == null || gearBox == null) return;

            // Starting from N means a lever already in F or R on the first update counts as a
            // shift from N.
            lastGear = XEGearBox.LeverGears.N;

            enabled = true;
            _initialized = true;
        }

        private void Update()
        {
            if (!_initialized) return;

            var currGear = gearBox.leverGear;

            if (lastGear != currGear)
            {
                bool m_condition = lastGear == XEGearBox.LeverGears.N 
                                    && (currGear == XEGearBox.LeverGears.F || currGear == XEGearBox.LeverGears.R);

                bool g_condition = gearBox.Gear() == 1;

                bool s_condition = graderDriveTrain.GetCurrentSpeed() > STOPPED_THRESHOLD;
                bool c_condition = graderDriveTrain.NormalizedClutch == 0.0f;

                // Example: N to F in gear 1 at speed 0.2 with clutch 0.5 gives false; the same
                // shift with clutch 0 gives true.
                _isInfringing = m_condition && g_condition && (s_condition || c_condition);

                lastGear = currGear;

                if (_isInfringing)
                {
                    FireInfractionEvent();
                }
            }
        }

        public override bool IsInfringing()
        {
            return _isInfringing;
        }
        
    }
}
