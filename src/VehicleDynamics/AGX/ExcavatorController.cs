/*
 * Drives the swing, boom, stick and bucket joints of an AGX excavator or backhoe arm from
 * normalized speed commands and reports joint angles and bucket states. Callers write the
 * Normalized*SpeedCmd properties; the SetConstraintsSpeed override turns each command into a motor
 * speed on its constraint, or locks the joint when the command is refused.
 * InitializeConstraintsReferences must run before any setter or lock, because it caches the speed,
 * lock and range controllers those methods use. The _*Active flags, the lock controllers' Enable
 * state and the last* command values are shared between the setters and the lock methods and carry
 * over between calls.
 */
using System;
using agxTerrain;
using AGXUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using VehicleDynamics;
using Math = System.Math;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.AGX
{
    /// <summary>
    /// Swing is a hinge, while boom, stick and bucket are driven through prismatic constraints;
    /// their angles are read from the separate _*Hinge constraints.
    /// </summary>
    public class ExcavatorController : MachineryAGXController, IExcavatorAGX, IBucket
    {
        [SerializeField] [Range(-1, 1)] private float _swing;
        [SerializeField] [Range(-1, 1)] private float _boom;
        [SerializeField] [Range(-1, 1)] private float _stick;
        [SerializeField] [Range(-1, 1)] private float _bucket;
        [SerializeField] [Range(-1, 1)] protected float _drive;
        [SerializeField] [Range(-1, 1)] protected float _steer;

        /// <summary>
        /// Extra speed factor applied only to stick and bucket; OnUpdate recomputes it from RPMmod
        /// each update, so the serialized value is overwritten.
        /// </summary>
        [SerializeField] protected float customExcavatorRPMMod = 1;
        /// <summary>
        /// Per-joint speed scales passed to SetHingeSpeed or SetPrismaticSpeed together with the
        /// RPM factor.
        /// </summary>
        [SerializeField] private float swingMod = 0.2f;
        [SerializeField] private float boomMod = 4.0f;
        [SerializeField] private float stickMod = 6.0f;
        [SerializeField] private float bucketMod = 0.8f;

        [SerializeField] private Constraint SwingHinge;
        [SerializeField] private Constraint BoomPrismatic;
        [SerializeField] private Constraint StickPrismatic;
        [SerializeField] private Constraint BucketPrismatic;

        private TargetSpeedController _swingSpeedController;
        private TargetSpeedController _boomSpeedController;
        private TargetSpeedController _stickSpeedController;
        private TargetSpeedController _bucketSpeedController;

        private LockController _swingLockController;
        private LockController _boomLockController;
        private LockController _stickLockController;
        private LockController _bucketLockController;

        private agx.Hinge _swingNativeHinge;
        private agx.Prismatic _boomNativePrismatic;
        private agx.Prismatic _stickNativePrismatic;
        private agx.Prismatic _bucketNativePrismatic;

        private RangeController _boomRangeController;
        private RangeController _stickRangeController;
        private RangeController _bucketRangeController;
        private RangeController _swingRangeController;

        private bool _swingActive;
        private bool _boomActive;
        private bool _stickActive;
        private bool _bucketActive;

        /// <summary>
        /// Previous commands, used by the setters to spot a change of direction between calls.
        /// </summary>
        private float lastBoomValue;
        private float lastStickValue;
        private float lastBucketValue;
        private float _rawSwingValue;

        [SerializeField] private Constraint _bucketHinge;
        [SerializeField] private Constraint _boomHinge;
        [SerializeField] private Constraint _stickHinge;

        [SerializeField] private bool _isBackhoeLoader;

        [SerializeField] private AGXUnity.RigidBody bucketRB;
        public bool isBucketMoving;

        /// <summary>
        /// Chooses the comparison in CheckBucketVelocity: above the threshold when true, below it
        /// when false.
        /// </summary>
        [SerializeField] 
        private bool shouldCheckAboveThreshold;
        
        /// <summary>
        /// Angle thresholds in degrees, compared with the negated hinge angles from BucketValue and
        /// BoomValue.
        /// </summary>
        [SerializeField] private float MaxThresholdUnloadingPositionForBucket = -100f;
        [SerializeField] private float MinThresholdUnloadingPositionForBoom = 30f;
        [SerializeField] private float MinThresholdInLoadingForBucket = -60f;
        [SerializeField] private float bucketVelocityThreshold = 0.1f;

        private IHydraulicLock _hydraulicLock;
        private ShovelManager _shovelManager;

        public bool ExcavatorModeEnabled { get; set; }
        public float NormalizedSwingSpeedCmd { get; set; }
        public float NormalizedBoomSpeedCmd { get; set; }
        public float NormalizedStickSpeedCmd { get; set; }
        public float NormalizedBucketSpeedCmd { get; set; }

        public bool BenchmarkSet { get; set; }
        public float BucketPositionDif { get; set; }
        public float BucketDistanceDif { get; set; }

        /// <summary>
        /// With the defaults, true when the bucket angle is below -100 and the boom angle is above
        /// 30, e.g. bucket -110 with boom 35.
        /// </summary>
        public bool IsUnloadingPosition
        {
            get
            {
                return BucketValue < MaxThresholdUnloadingPositionForBucket &&
                       BoomValue > MinThresholdUnloadingPositionForBoom;
            }
        }

        /// <summary>
        /// With the default threshold, true for any bucket angle above -60, e.g. -50.
        /// </summary>
        public bool IsUnloading
        {
            get { return BucketValue > MinThresholdInLoadingForBucket; }
        }

        public bool IsoSaeMode
        {
            get; set;
        }

        /// <summary>
        /// Reads the injected lock component, so it needs Start or InjectDependencies to have set
        /// _hydraulicLock.
        /// </summary>
        public bool HydraulicLock
        {
            get { return IsHydraulicLocked(); }
        }

        public bool IsExcavatorDigging
        {
            get { return CheckIsExcavatorDigging(); }
        }

        /// <summary>
        /// A joint counts as active only while its last command drove it and its constraint is
        /// still within range.
        /// </summary>
        public bool IsSwingActive
        {
            get { return _swingActive && IsSwingInRange(); }
        }

        public bool IsBoomActive
        {
            get { return _boomActive && IsBoomInRange(); }
        }

        public bool IsStickActive
        {
            get { return _stickActive && IsStickInRange(); }
        }

        public bool IsBucketActive
        {
            get { return _bucketActive && IsBucketInRange(); }
        }

        /// <summary>
        /// Backhoe loaders begin with excavator mode off, which makes SetConstraintsSpeed return
        /// before driving any joint. In test scenes the hydraulic lock comes from a parent object
        /// rather than from injection.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            ExcavatorModeEnabled = !_isBackhoeLoader;

            if (isTestScene)
            {
                _hydraulicLock = GetComponentInParent<IHydraulicLock>();
            }
        }

        /// <summary>
        /// Above an RPMmod of 1.75 the stick and bucket get an extra 1.3 factor: RPMmod 2 gives
        /// customExcavatorRPMMod 2.6, so their speed factor is 2 × 2.6 = 5.2, while RPMmod 1.5
        /// gives a factor of 1.5.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();

            customExcavatorRPMMod = RPMmod > 1.75 ? RPMmod * 1.3f : 1f;
            
            CheckBucketVelocity();
            CheckIsExcavatorDigging();
        }

        #region Constraint Controller

        /// <summary>
        /// Caches the raw hinge angle so the last reading is returned if the hinge is missing. The
        /// C# remainder keeps the sign, so 370 gives 10 and -370 gives -10.
        /// </summary>
        public float SwingValue
        {
            get
            {
                if (SwingHinge != null)
                {
                    _rawSwingValue = GetHingeDegrees(SwingHinge);
                    return _rawSwingValue % 360f;
                }

                return _rawSwingValue;
            }
        }

        /// <summary>
        /// Same angle as SwingValue but without wrapping, so several turns show as e.g. 730.
        /// </summary>
        public float RawSwingValue
        {
            get
            {
                return SwingHinge != null ? GetHingeDegrees(SwingHinge) : _rawSwingValue;
            }
        }

        /// <summary>
        /// Negated angle of the boom hinge; zero when no boom prismatic is assigned.
        /// </summary>
        public float BoomValue
        {
            get
            {
                if (BoomPrismatic != null)
                {
                    return -(GetHingeDegrees(_boomHinge));
                }

                return 0;
            }
        }

        public float StickValue
        {
            get
            {
                if (StickPrismatic != null)
                {
                    return -(GetHingeDegrees(_stickHinge));
                }

                return 0;
            }
        }

        public float BucketValue
        {
            get
            {
                if (_bucketHinge != null)
                {
                    return -(GetHingeDegrees(_bucketHinge));
                }

                return 0;
            }
        }

        /// <summary>
        /// Converts the primary controller's angle from radians, rounds to two decimals and negates
        /// it: -0.5 rad gives 28.65.
        /// </summary>
        public float BucketHorizAngle
        {
            get
            {
                if (_bucketHinge != null)
                {
                    return -(float)(Math.Round(agx.agxSWIG.radiansToDegrees(
                        _bucketHinge.GetCurrentAngle(Constraint.ControllerType.Primary)), 2));
                }

                return 0;
            }
        }

        /// <summary>
        /// Supplies the hydraulic lock and shovel manager used by HydraulicLock and
        /// CheckIsExcavatorDigging.
        /// </summary>
        public override void InjectDependencies(IContainer container)
        {
            base.InjectDependencies(container);
            _hydraulicLock = container.GetVehicleComponent<IHydraulicLock>();
            _shovelManager = container.GetVehicleComponent<ShovelManager>();
        }

        /// <summary>
        /// Each setter first disables the joint's lock controller so the speed controller can move
        /// it, then marks the joint active so the lock methods will re-lock it later.
        /// </summary>
        public void SetSwing(float value)
        {
            _swingLockController.Enable = false;
            SetHingeSpeed(_swingNativeHinge, _swingSpeedController, value, swingMod, RPMmod);
            _swingActive = true;
        }

        public void SetBoom(float value)
        {
            _boomLockController.Enable = false;
            SetPrismaticSpeed(_boomNativePrismatic, _boomSpeedController, value, boomMod, RPMmod);
            _boomActive = true;
        }

        /// <summary>
        /// Stick and bucket multiply RPMmod by customExcavatorRPMMod; swing and boom use RPMmod
        /// alone.
        /// </summary>
        public void SetStick(float value)
        {
            _stickLockController.Enable = false;
            SetPrismaticSpeed(_stickNativePrismatic, _stickSpeedController, value, stickMod, RPMmod * customExcavatorRPMMod);
            _stickActive = true;
        }

        public void SetBucket(float value)
        {
            _bucketLockController.Enable = false;
            SetPrismaticSpeed(_bucketNativePrismatic, _bucketSpeedController, value, bucketMod, RPMmod * customExcavatorRPMMod);
            _bucketActive = true;
        }

        public bool IsHydraulicLocked()
        {
            return _hydraulicLock.IsLocked;
        }

        /// <summary>
        /// Digging needs excavator mode, the shovel manager's digging flag and bucket motion from
        /// CheckBucketVelocity all at once.
        /// </summary>
        private bool CheckIsExcavatorDigging()
        {
            return ExcavatorModeEnabled && _shovelManager._isDigging && isBucketMoving;
        }

        #endregion

        #region Setup

        /// <summary>
        /// Each joint's controllers are cached only when its constraint is assigned. The swing
        /// range controller is fetched only for backhoe loaders, matching IsSwingInRange, which
        /// skips the range test otherwise.
        /// </summary>
        protected override void InitializeConstraintsReferences()
        {
            if (SwingHinge)
            {
                _swingSpeedController = GetTargetSpeedController(SwingHinge);
                _swingLockController = GetLockController(SwingHinge);
                _swingNativeHinge = InitializeNativeHinge(SwingHinge);

                if (_isBackhoeLoader)
                {
                    _swingRangeController = SwingHinge.GetController<RangeController>();
                }
            }

            if (BoomPrismatic)
            {
                _boomSpeedController = GetTargetSpeedController(BoomPrismatic);
                _boomLockController = GetLockController(BoomPrismatic);
                _boomNativePrismatic = InitializeNativePrismatic(BoomPrismatic);
                _boomRangeController = BoomPrismatic.GetController<RangeController>();
            }

            if (StickPrismatic)
            {
                _stickSpeedController = GetTargetSpeedController(StickPrismatic);
                _stickLockController = GetLockController(StickPrismatic);
                _stickNativePrismatic = InitializeNativePrismatic(StickPrismatic);
                _stickRangeController = StickPrismatic.GetController<RangeController>();
            }

            if (BucketPrismatic)
            {
                _bucketSpeedController = GetTargetSpeedController(BucketPrismatic);
                _bucketLockController = GetLockController(BucketPrismatic);
                _bucketNativePrismatic = InitializeNativePrismatic(BucketPrismatic);
                _bucketRangeController = BucketPrismatic.GetController<RangeController>();
            }

            // Marks setup complete once all present constraints are cached.
            _init = true;
        }

        protected override void LockConstraints()
        {
            LockSwing();
            LockBoom();
            LockStick();
            LockBucket();
        }

        /// <summary>
        /// With the hydraulic lock on or excavator mode off, no joint speed is set or locked here,
        /// so joints keep their current controller state.
        /// </summary>
        protected override void SetConstraintsSpeed()
        {
            if (IsHydraulicLocked() || !ExcavatorModeEnabled) return;

            SetSwingSpeed();
            SetBoomSpeed();
            SetStickSpeed();
            SetBucketSpeed();
        }

        protected override void ControllerConstraintsReset()
        {
            ResetConstraint(SwingHinge, _swingSpeedController, _swingLockController);
            ResetConstraint(BoomPrismatic, _boomSpeedController, _boomLockController);
            ResetConstraint(StickPrismatic, _stickSpeedController, _stickLockController);
            ResetConstraint(BucketPrismatic, _bucketSpeedController, _bucketLockController);
        }

        #endregion

        #region Setters

        /// <summary>
        /// Returns early when already locked, so LockConstraint runs and the active flag clears
        /// only on the change from moving to locked.
        /// </summary>
        private void LockSwing()
        {
            if (_swingLockController.Enable) return;

            LockConstraint(SwingHinge, _swingSpeedController, _swingLockController);
            _swingActive = false;
        }

        private void LockBoom()
        {
            if (_boomLockController.Enable) return;

            LockConstraint(BoomPrismatic, _boomSpeedController, _boomLockController);
            _boomActive = false;
        }

        private void LockStick()
        {
            if (_stickLockController.Enable) return;

            LockConstraint(StickPrismatic, _stickSpeedController, _stickLockController);
            _stickActive = false;
        }

        private void LockBucket()
        {
            if (_bucketLockController.Enable) return;

            LockConstraint(BucketPrismatic, _bucketSpeedController, _bucketLockController);
            _bucketActive = false;
        }

        /// <summary>
        /// Swing has no direction-change or range check, unlike the other three joints.
        /// </summary>
        private void SetSwingSpeed()
        {
            if (HasValue(NormalizedSwingSpeedCmd))
            {
                SetSwing(NormalizedSwingSpeedCmd);
            }
            else
            {
                LockSwing();
            }
        }

        /// <summary>
        /// Mathf.Sign returns 1 for zero, so a previous command of 0 counts as positive. When the
        /// command changes sign, the boom locks for that call and moves on the next: last 0.5 then
        /// -0.5 gives 1 versus -1 and locks, stores -0.5, and the next -0.5 matches and drives. A
        /// positive command is also refused at the maximum range and a negative one at the minimum,
        /// judged by the range helpers.
        /// </summary>
        private void SetBoomSpeed()
        {
            float previousSign = Mathf.Sign(lastBoomValue);

            if (HasValue(NormalizedBoomSpeedCmd) &&
                previousSign == Mathf.Sign(NormalizedBoomSpeedCmd) &&
                !IsConstraintOnMaxRange(BoomPrismatic, NormalizedBoomSpeedCmd, _boomRangeController) &&
                !IsConstraintOnMinRange(BoomPrismatic, NormalizedBoomSpeedCmd, _boomRangeController))
            {
                SetBoom(NormalizedBoomSpeedCmd);
            }
            else
            {
                LockBoom();
            }

            // Stored on every path, including when the joint was locked, so the next call compares
            // against this command.
            lastBoomValue = NormalizedBoomSpeedCmd;
        }

        /// <summary>
        /// Same direction-change and range rules as SetBoomSpeed, applied to the stick.
        /// </summary>
        private void SetStickSpeed()
        {
            float previousSign = Mathf.Sign(lastStickValue);

            if (HasValue(NormalizedStickSpeedCmd) &&
                previousSign == Mathf.Sign(NormalizedStickSpeedCmd) &&
                !IsConstraintOnMaxRange(StickPrismatic, NormalizedStickSpeedCmd, _stickRangeController) &&
                !IsConstraintOnMinRange(StickPrismatic, NormalizedStickSpeedCmd, _stickRangeController))
            {
                SetStick(NormalizedStickSpeedCmd);
            }
            else
            {
                LockStick();
            }

            lastStickValue = NormalizedStickSpeedCmd;
        }

        /// <summary>
        /// Same direction-change and range rules as SetBoomSpeed, applied to the bucket.
        /// </summary>
        private void SetBucketSpeed()
        {
            float previousSign = Mathf.Sign(lastBucketValue);
          
            if (HasValue(NormalizedBucketSpeedCmd) &&
                previousSign == Mathf.Sign(NormalizedBucketSpeedCmd) &&
                !IsConstraintOnMaxRange(BucketPrismatic, NormalizedBucketSpeedCmd, _bucketRangeController) &&
                !IsConstraintOnMinRange(BucketPrismatic, NormalizedBucketSpeedCmd, _bucketRangeController))
            {
                SetBucket(NormalizedBucketSpeedCmd);
            }
            else
            {
                LockBucket();
            }


            lastBucketValue = NormalizedBucketSpeedCmd;
        }

        #endregion

        #region PID Operation Methods
        /// <summary>
        /// Returns the desired speed unchanged, so current speed and maximum acceleration do not
        /// shape joint speeds in this controller.
        /// </summary>
        protected override float CalculateSpeed(float desiredSpeed, float currentSpeed, float maxAcceleration)
        {
            return desiredSpeed;
        }

        #endregion

        #region Range Controllers

        private bool IsBoomInRange()
        {
            return IsConstraintInRange(BoomPrismatic, _boomRangeController);
        }

        private bool IsStickInRange()
        {
            return IsConstraintInRange(StickPrismatic, _stickRangeController);
        }

        private bool IsBucketInRange()
        {
            return IsConstraintInRange(BucketPrismatic, _bucketRangeController);
        }

        /// <summary>
        /// Non-backhoe swing has no range controller cached, so it is always treated as in range.
        /// </summary>
        private bool IsSwingInRange()
        {
            if (!_isBackhoeLoader) return true;

            return IsConstraintInRange(SwingHinge, _swingRangeController);
        }

        /// <summary>
        /// Only the x component of the bucket's angular velocity counts. With the default 0.1 and
        /// checking above, 0.2 is moving and 0.05 is not; checking below, any value under 0.1,
        /// negatives included, counts as moving.
        /// </summary>
        private void CheckBucketVelocity()
        {
            var angularVelocityX = bucketRB.AngularVelocity.x;
            isBucketMoving = shouldCheckAboveThreshold ? angularVelocityX > bucketVelocityThreshold : angularVelocityX < bucketVelocityThreshold;
        }

        #endregion
    }
}
