/*
 * Drives a motor grader's AGX joints from normalized commands. On each call, SetConstraintsSpeed
 * (an override of the base controller) handles every implement in turn: it either turns the
 * command into a joint speed (for steering, a held lock position) or locks the joint when the
 * command is absent or the joint sits at a range end. Each joint pairs an AGXUnity Constraint with
 * target-speed, lock and range controllers, all gathered once in InitializeConstraintsReferences.
 * The Set and Lock helpers switch between those controllers and keep a per-joint active flag. A
 * released link bar reroutes the lift-cylinder commands to the blade-structure struts and the
 * drawbar, whose positions then reshape the lift-cylinder ranges. Feedback properties expose joint
 * angles and collision checks, and Update offers an inspector-slider mode for test scenes.
 */
using UnityEngine;
using AGXUnity;
using AGXUnity.Model;
using Hinge = agx.Hinge;
using Prismatic = agx.Prismatic;

namespace VehicleDynamics.AGX
{
    public class GraderController :  MachineryAGXController ,IGraderAGX ,ISteer
    {
        /// <summary>
        /// Inspector toggle passed to EnableAutoCenter on every test-scene Update while the
        /// controller is disabled; only a true value changes anything there, since EnableAutoCenter
        /// ignores false.
        /// </summary>
        public bool autoCenterTest;
        #region PUBLIC Commands Used By Real Simulator
        /// <summary>
        /// The float commands below are read by the no-argument Set...Speed methods, which pass
        /// each one through HasValue and the range-end checks before it can move a joint; otherwise
        /// the joint is locked.
        /// </summary>
        public float NormalizedMoldboardTipSpeedCmd { get; set; }
        public float NormalizedMoldboardSideShiftSpeedCmd { get; set; }
        public float NormalizedCircleRotationSpeedCmd { get; set; }
        public float NormalizedArticulationCmd { get; set; }
        /// <summary>
        /// SetConstraintsSpeed steers both front wheels from NormalizedSteer, so these two
        /// per-wheel values are not read by this controller's steering path.
        /// </summary>
        public float NormalizedLeftWheelSteerCmd { get; set; }
        public float NormalizedRightWheelSteerCmd { get; set; }
        public float NormalizedFrontWheelsLeanCmd { get; set; }
        public float NormalizedLeftLiftCylinderCmd { get; set; }
        public float NormalizedRightLiftCylinderCmd { get; set; }
        public float NormalizedDrawbarShiftCmd { get; set; }
        /// <summary>
        /// When true, SetArticulationRotationSpeed leaves the articulation lock alone, and
        /// SetConstraintsSpeed then calls EnableAutoCenter, which overrides any articulation
        /// command issued earlier in the same frame.
        /// </summary>
        public bool NormalizedArticulationAutoCenterCmd { get; set; }
        public bool InputsBlocked { get; set; }
        /// <summary>
        /// One steer value shared by the left and right wheel steer setters; CurrentSteer simply
        /// returns it.
        /// </summary>
        public float NormalizedSteer { get; set; }
        public float Effectiveness { get; set; }
        public float CurrentSteer => NormalizedSteer;
        #endregion

        #region IS ACTIVE (ONLY USED BY REAL SIMULATOR)
        /// <summary>
        /// Each Is...Active value is true only while the joint's last Set call raised its flag and
        /// IsConstraintInRange still reports the joint inside its range; the matching Lock call
        /// clears the flag.
        /// </summary>
        public bool IsMoldboardTipActive =>
            _moldboardTipActive &&
            IsMoldboardTipInRange();

        public bool IsMoldboardSideShiftActive =>
            _moldboardSideShiftActive &&
            IsMoldboardSideShiftInRange();

        public bool IsCircleRotationActive =>
            _circleRotationActive &&
            IsCircleRotationInRange();

        public bool IsArticulationAutoCenterActive =>
            _articulationActive &&
            IsArticulationAutoCenterInRange();

        /// <summary>
        /// Recomputed on every read from the drive train and the terrain contacts, so it needs Init
        /// to have cached collisionWithTerrain first.
        /// </summary>
        public bool IsBladeDigging => CheckIsBladeDigging();
        #endregion

        #region Get(Feedback Values)
        /// <summary>
        /// Reports the negated degrees of _moldboardTipHinge when MoldboardTipPrismatic is
        /// assigned, and 0 otherwise.
        /// </summary>
        public float MoldboardTipValue
        {
            get
            {
                if (MoldboardTipPrismatic != null)
                    return -GetHingeDegrees(_moldboardTipHinge);
                return 0;
            }
        }

        public float MoldboardSideShiftValue
        {
            get
            {
                if (MoldboardSideShiftPrismatic != null)
                    return 0;
                return 0;
            }
        }

        /// <summary>
        /// Negates GetHingeDegrees so the reported sign is the opposite of the raw hinge reading;
        /// an unassigned hinge reads as 0.
        /// </summary>
        public float CircleRotationValue
        {
            get
            {
                if (CircleRotationHinge != null)
                    return -GetHingeDegrees(CircleRotationHinge);
                return 0;
            }
        }

        /// <summary>
        /// Same negated-degrees pattern as CircleRotationValue, applied to the articulation hinge.
        /// </summary>
        public float ArticulationValue
        {
            get
            {
                if (ArticulationHinge != null)
                    return -GetHingeDegrees(ArticulationHinge);
                return 0;
            }
        }

        /// <summary>
        /// Only the left lean hinge is read; the right side is assumed to follow the same command
        /// through SetConstraintsSpeed.
        /// </summary>
        public float LeanValue
        {
            get
            {
                if (LeftWheelLeanHinge != null)
                    return -GetHingeDegrees(LeftWheelLeanHinge);
                return 0;
            }
        }

        /// <summary>
        /// Only the left steer hinge is read, since both steer hinges receive the same
        /// NormalizedSteer position.
        /// </summary>
        public float SteerValue
        {
            get
            {
                if (LeftWheelSteerHinge != null)
                    return -GetHingeDegrees(LeftWheelSteerHinge);
                return 0;
            }
        }

        public float LeftLiftCylinderValue { get; }
        public float RightLiftCylinderValue { get; }

        /// <summary>
        /// Unlike the other hinge readouts, this one returns the hinge degrees without negation.
        /// </summary>
        public float DrawbarShiftValue
        {
            get
            {
                if (DrawbarShiftHinge != null)
                    return GetHingeDegrees(DrawbarShiftHinge);
                return 0;
            }
            
        }

        /// <summary>
        /// Mathf.DeltaAngle(a, b) gives the shortest signed turn from a to b in [-180, 180];
        /// negating it yields bucket minus body. For example, bucket z 350 and body z 10 give
        /// DeltaAngle 20, so BucketAngle is -20.
        /// </summary>
        public float BucketAngle =>
            -Mathf.DeltaAngle(bucketTransform.localEulerAngles.z, bodyTransform.localEulerAngles.z);

        /// <summary>
        /// Inverts the base class's normalized articulation value, so 0.25 becomes 0.75 and 1
        /// becomes 0.
        /// </summary>
        public float ArticulationDirection => 1 - GetNormalizedValue(ArticulationHinge, _articulationRangeController);
        #endregion

        #region CONSTRAINTS COMPONENTS        

        /// <summary>
        /// Scale factors for the normalized commands. All but wheelSteerMod are passed with RPMmod
        /// into SetPrismaticSpeed or SetHingeSpeed, while wheelSteerMod scales a lock position: a
        /// steer of 0.6 times 0.5 holds the wheel at 0.3.
        /// </summary>
        [SerializeField] private float moldboardTipMod = .2f;
        [SerializeField] private float moldboardSideShiftMod = 4f;
        [SerializeField] private float circleRotationMod = 6f;
        [SerializeField] private float articulationRotationMod = .8f;
        [SerializeField] private float wheelSteerMod = .5f;
        [SerializeField] private float wheelLeanMod = .5f;
        [SerializeField] private float liftCylinderMod = .5f;
        [SerializeField] private float bucketStructureAuxMod = .5f;
        [SerializeField] private float drawbarShiftMod = .5f;

        /// <summary>
        /// Inspector sliders in [-1, 1] read only by Update in a test scene while the controller is
        /// disabled; a value of exactly 0 locks the matching joint instead of driving it.
        /// </summary>
        [SerializeField]
        [Range(-1, 1)]
        private float _moldboardTip;

        [SerializeField]
        [Range(-1, 1)]
        private float _moldboardSideShift;

        [SerializeField]
        [Range(-1, 1)]
        private float _circleRotation;

        [SerializeField]
        [Range(-1, 1)]
        private float _articulationAutoCenter;

        [SerializeField]
        [Range(-1, 1)]
        protected float _drive;

        /// <summary>
        /// In test mode this one slider drives both the left and right steer hinges.
        /// </summary>
        [SerializeField]
        [Range(-1, 1)]
        protected float _wheelSteer;

        /// <summary>
        /// In test mode this one slider drives both the left and right lean hinges.
        /// </summary>
        [SerializeField]
        [Range(-1, 1)]
        protected float _wheelLean;

        /// <summary>
        /// When the link bar is released, the lift-cylinder commands also feed the blade-structure
        /// struts and the drawbar, as well as the cylinders themselves.
        /// </summary>
        [SerializeField]
        [Range(-1, 1)]
        protected float _leftLiftCylinder;

        [SerializeField]
        [Range(-1, 1)]
        protected float _rightLiftCylinder;

        [SerializeField]
        [Range(-1, 1)]
        protected float _drawbarShift;

        /// <summary>
        /// Joints assigned in the inspector. When one is left empty,
        /// InitializeConstraintsReferences skips it and its controllers stay null, so the Lock
        /// methods that read those controllers directly need every joint they touch to be assigned.
        /// </summary>
        [SerializeField]
        private Constraint MoldboardTipPrismatic;

        [SerializeField]
        private Constraint MoldboardSideShiftPrismatic;

        [SerializeField]
        private Constraint CircleRotationHinge;

        [SerializeField]
        private Constraint ArticulationHinge;

        [SerializeField]
        private Constraint LeftWheelSteerHinge;

        [SerializeField]
        private Constraint RightWheelSteerHinge;

        [SerializeField]
        private Constraint LeftWheelLeanHinge;

        [SerializeField]
        private Constraint RightWheelLeanHinge;

        [SerializeField]
        private Constraint LeftLiftCylinderPrismatic;

        [SerializeField]
        private Constraint RightLiftCylinderPrismatic;

        /// <summary>
        /// Gates the drawbar setup block, feeds DrawbarShiftValue and is handed to ResetConstraint,
        /// while the drawbar's speed, lock, native and range controllers all come from
        /// DrawbarShiftPrismatic.
        /// </summary>
        [SerializeField]
        private Constraint DrawbarShiftHinge;

        [SerializeField]
        private Constraint DrawbarShiftPrismatic;

        /// <summary>
        /// Struts moved by the negated lift-cylinder commands only while ReleaseLinkBar is set;
        /// their current positions decide the link bar position and the lift-cylinder ranges.
        /// </summary>
        [SerializeField]
        private Constraint BucketStructureRightPrismatic;

        [SerializeField]
        private Constraint BucketStructureLeftPrismatic;

        /// <summary>
        /// Read by MoldboardTipValue for the tip angle; no controllers are taken from this
        /// constraint.
        /// </summary>
        [SerializeField]
        private Constraint _moldboardTipHinge;

        /// <summary>
        /// Per-joint speed controllers, filled once in InitializeConstraintsReferences. A Set call
        /// drives the joint through these after switching its lock controller off.
        /// </summary>
        private TargetSpeedController _moldboardTipSpeedController;
        private TargetSpeedController _moldboardSideShiftSpeedController;
        private TargetSpeedController _circleRotationSpeedController;
        private TargetSpeedController _articulationSpeedController;
        private TargetSpeedController _leftWheelSteerSpeedController;
        private TargetSpeedController _rightWheelSteerSpeedController;
        private TargetSpeedController _leftWheelLeanSpeedController;
        private TargetSpeedController _rightWheelLeanSpeedController;
        private TargetSpeedController _leftLiftCylinderSpeedController;
        private TargetSpeedController _rightLiftCylinderSpeedController;
        private TargetSpeedController _drawbarShiftSpeedController;
        private TargetSpeedController _bucketStructureRightSpeedController;
        private TargetSpeedController _bucketStructureLeftSpeedController;

        /// <summary>
        /// Per-joint lock controllers. Each Lock method returns early while its controller is
        /// already enabled, which makes repeated locking each frame a no-op.
        /// </summary>
        private LockController _moldboardTipLockController;
        private LockController _moldboardSideShiftLockController;
        private LockController _circleRotationLockController;
        private LockController _articulationLockController;
        private LockController _leftWheelSteerLockController;
        private LockController _rightWheelSteerLockController;
        private LockController _leftWheelLeanLockController;
        private LockController _rightWheelLeanLockController;
        private LockController _leftLiftCylinderLockController;
        private LockController _rightLiftCylinderLockController;
        private LockController _drawbarShiftLockController;
        private LockController _bucketStructureRightLockController;
        private LockController _bucketStructureLeftLockController;

        /// <summary>
        /// Native AGX joint handles from the base initializers, passed to SetPrismaticSpeed and
        /// SetHingeSpeed alongside the speed controllers.
        /// </summary>
        private Prismatic _moldboardTipNativePrismatic;
        private Prismatic _moldboardSideShiftNativePrismatic;
        private Prismatic _drawbarShiftNativePrismatic;
        private Hinge _circleRotationNativeHinge;
        private Hinge _articulationNativeHinge;
        private Hinge _leftWheelSteerNativeHinge;
        private Hinge _rightWheelSteerNativeHinge;
        private Hinge _leftWheelLeanNativeHinge;
        private Hinge _rightWheelLeanNativeHinge;
        private Prismatic _leftLiftCylinderNativePrismatic;
        private Prismatic _rightLiftCylinderNativePrismatic;
        private Hinge _drawbarShiftNativeHinge;
        private Prismatic _bucketStructureRightNativePrismatic;
        private Prismatic _bucketStructureLeftNativePrismatic;

        /// <summary>
        /// Range controllers consulted by the range-end checks; the left and right lift-cylinder
        /// ranges are rewritten at run time by SetLeftAndRightCylinderRanges.
        /// </summary>
        private RangeController _moldboardTipRangeController;
        private RangeController _moldboardSideShiftRangeController;
        private RangeController _circleRotationRangeController;
        private RangeController _articulationRangeController;
        private RangeController _leftWheelSteerRangeController;
        private RangeController _rightWheelSteerRangeController;
        private RangeController _leftWheelLeanRangeController;
        private RangeController _rightWheelLeanRangeController;
        private RangeController _leftLiftCylinderRangeController;
        private RangeController _rightLiftCylinderRangeController;
        private RangeController _drawbarShiftRangeController;
        private RangeController _bucketStructureRightRangeController;
        private RangeController _bucketStructureLeftRangeController;

        /// <summary>
        /// Raised by each Set method and cleared by each Lock method; the Is...Active properties
        /// combine them with a range check.
        /// </summary>
        private bool _moldboardTipActive     ;
        private bool _moldboardSideShiftActive     ;
        private bool _circleRotationActive       ;
        private bool _articulationActive         ;
        private bool _leftWheelSteerActive       ;
        private bool _rightWheelSteerActive      ;
        private bool _leftWheelLeanActive        ;
        private bool _rightWheelLeanActive       ;
        private bool _leftLiftCylinderActive     ;
        private bool _rightLiftCylinderActive    ;
        private bool _drawbarShiftActive         ;
        private bool _bucketStructureRightActive ;
        private bool _bucketStructureLeftActive  ;

        /// <summary>
        /// Previous frame's command values, kept so the side-shift and circle setters can detect a
        /// change of sign between frames.
        /// </summary>
        private float lastMoldboardSideShiftValue;
        private float lastCircleRotationValue;
        private float lastArticulationValue;
        private bool lastAutoCenterValue;

        /// <summary>
        /// The bucket and body transforms whose local z rotations BucketAngle compares.
        /// </summary>
        [SerializeField]
        private Transform bucketTransform;

        [SerializeField]
        private Transform bodyTransform;
        
        /// <summary>
        /// The blade and cabin pivots measured by CheckCollisionWithLadder; the left and right
        /// bucket pivots are also used by CheckCollisionWithWheel.
        /// </summary>
        [SerializeField]
        private Transform leftBucketPivot;

        [SerializeField] private Transform leftMiddleBucketPivot;
        [SerializeField] private Transform rightBucketPivot;
        [SerializeField] private Transform rightMiddleBucketPivot;
        [SerializeField]
        private Transform leftCabinPivot;

        [SerializeField]
        private Transform rightCabinPivot;

        [SerializeField]
        private Transform leftFrontWheel;

        [SerializeField]
        private Transform rightFrontWheel;

        /// <summary>
        /// Blade corner points compared in height against groundLevelReference by
        /// IsBladeInFullContact.
        /// </summary>
        [SerializeField]
        private Transform leftCornerTransform;

        [SerializeField]
        private Transform rightCornerTransform;

        [SerializeField]
        private Transform groundLevelReference;
        
        /// <summary>
        /// Distance limits, in world units, at or under which the wheel and ladder collision checks
        /// report a hit.
        /// </summary>
        [SerializeField] private float wheelDistanceThreshold = 1f;
        [SerializeField] private float ladderDistanceThreshold = .6f;
        /// <summary>
        /// Curves evaluated at the right strut position to give the shared minimum and maximum of
        /// both lift-cylinder ranges.
        /// </summary>
        [SerializeField] private AnimationCurve _rangeMinCurve;
        [SerializeField] private AnimationCurve _rangeMaxCurve;

        
        /// <summary>
        /// Terrain contact source for CheckIsBladeDigging, cached by Init.
        /// </summary>
        private AGXCollisionWithTerrain collisionWithTerrain;
        #endregion
        /// <summary>
        /// Runs the base initialization first, then caches the terrain-collision component that
        /// IsBladeDigging depends on.
        /// </summary>
        public override void Init()
        {
            base.Init();
            collisionWithTerrain = GetComponent<AGXCollisionWithTerrain>();
        }

        /// <summary>
        /// Strut range limits captured once at initialization, so GetLinkBarPosition measures
        /// against these snapshot values even if the range controllers change later.
        /// </summary>
        private float _bucketStructureRightRangeMin;
        private float _bucketStructureRightRangeMax;
        private float _bucketStructureLeftRangeMin;
        private float _bucketStructureLeftRangeMax;
        /// <summary>
        /// Starts at 0, so if the right strut reads exactly 0 on the first call,
        /// UpdateLinkBarPosition skips it and the link bar position stays 0.
        /// </summary>
        private float _lastBucketStructureAngle;
        /// <summary>
        /// Rounded to tenths in [-1, 1] when both struts lie within their captured ranges; the
        /// values -1 and 1 are treated as end stops that block further link-bar travel.
        /// </summary>
        private float _linkBarPostion;

        /// <summary>
        /// Switches the lift-cylinder commands from moving the drawbar with the cylinders to moving
        /// the blade-structure struts and, through the right command, the drawbar.
        /// </summary>
        public bool ReleaseLinkBar { get; set; }
        public float LinkBarPosition => _linkBarPostion;
        #region MonoBehaviour-Methods

        /// <summary>
        /// Test-scene path only, and only after InitializeConstraintsReferences has set _init.
        /// While the controller is disabled, each inspector slider either drives its joint or locks
        /// it when the slider is 0 or the joint is unassigned.
        /// </summary>
        private void Update()
        {

            if (!isTestScene)
                return;

            if (!_init)
                return;
            
            //more manageable but less efficient and realistic
            if (!controllerEnabled)
            {
                if (MoldboardTipPrismatic && _moldboardTip != 0)
                    SetMoldboardTip(_moldboardTip);
                else
                    LockMoldboardTip();

                if (MoldboardSideShiftPrismatic && _moldboardSideShift != 0)
                    SetMoldboardSideShift(_moldboardSideShift);
                else
                    LockMoldboardSideShift();

                if (CircleRotationHinge && _circleRotation != 0)
                    SetCircleRotation(_circleRotation);
                else
                    LockCircleRotation();

                if (ArticulationHinge && _articulationAutoCenter != 0)
                    SetArticulationRotation(_articulationAutoCenter);
                else
                    LockArticulationRotation();

                // Left and right steer, and below them left and right lean, share one slider each,
                // so both sides always get the same value in this mode.
                if (LeftWheelSteerHinge && _wheelSteer != 0)
                    SetLeftWheelSteer(_wheelSteer);
                else
                    LockLeftWheelSteer();

                if (RightWheelSteerHinge && _wheelSteer != 0)
                    SetRightWheelSteer(_wheelSteer);
                else
                    LockRightWheelSteer();

                if (LeftWheelLeanHinge && _wheelLean != 0)
                    SetLeftWheelLean(_wheelLean);
                else
                    LockLeftWheelLean();

                if (RightWheelLeanHinge && _wheelLean != 0)
                    SetRightWheelLean(_wheelLean);
                else
                    LockRightWheelLean();

                if (LeftLiftCylinderPrismatic && _leftLiftCylinder != 0)
                    SetLeftLiftCylinder(_leftLiftCylinder);
                else
                    LockLeftLiftCylinder();

                if (RightLiftCylinderPrismatic && _rightLiftCylinder != 0)
                    SetRightLiftCylinder(_rightLiftCylinder);
                else
                    LockRightLiftCylinder();

                if (DrawbarShiftHinge && _drawbarShift != 0)
                    SetDrawbarShift(_drawbarShift);
                else
                    LockDrawbarShift();

                // Runs after the articulation set-or-lock above, so a true autoCenterTest
                // overrides the articulation slider every frame.
                EnableAutoCenter(autoCenterTest);
            }

        }

        #endregion

        #region Set(Speed of implements by command)

        /// <summary>
        /// Switches the lock off before driving by speed, so the lock controller does not hold the
        /// joint against the commanded motion; the flag feeds IsMoldboardTipActive.
        /// </summary>
        public void SetMoldboardTip(float value)
        {
            _moldboardTipLockController.Enable = false;

            SetPrismaticSpeed(_moldboardTipNativePrismatic,
                _moldboardTipSpeedController, value,
                moldboardTipMod, RPMmod);

            _moldboardTipActive = true;
        }

        public void SetMoldboardSideShift(float value)
        {
            _moldboardSideShiftLockController.Enable = false;

            SetPrismaticSpeed(_moldboardSideShiftNativePrismatic,
                _moldboardSideShiftSpeedController, value,
                moldboardSideShiftMod, RPMmod);

            _moldboardSideShiftActive = true;
        }

        public void SetCircleRotation(float value)
        {
            _circleRotationLockController.Enable = false;

            SetHingeSpeed(_circleRotationNativeHinge,
                _circleRotationSpeedController, value,
                circleRotationMod, RPMmod);

            _circleRotationActive = true;
        }

        /// <summary>
        /// The speed controller is re-enabled here because EnableAutoCenter turns it off; without
        /// this line, an articulation command would stay ineffective after any auto-centre frame.
        /// </summary>
        public void SetArticulationRotation(float value)
        {
            _articulationLockController.Enable = false;
            _articulationSpeedController.Enable = true;
            SetHingeSpeed(_articulationNativeHinge,
                _articulationSpeedController, value,
                articulationRotationMod, RPMmod);

            _articulationActive = true;
        }

        /// <summary>
        /// Steering holds a position instead of a speed: the speed controller is switched off and
        /// the lock controller is moved to value times wheelSteerMod. Because the lock stays
        /// enabled, a later LockLeftWheelSteer returns early and the wheel keeps its last steer
        /// angle.
        /// </summary>
        public void SetLeftWheelSteer(float value)
        {
            _leftWheelSteerSpeedController.Enable = false;
            _leftWheelSteerLockController.Enable = true;
            _leftWheelSteerLockController.Position = value * wheelSteerMod;

            _leftWheelSteerActive = true;
        }

        public void SetRightWheelSteer(float value)
        {
            _rightWheelSteerSpeedController.Enable = false;
            _rightWheelSteerLockController.Enable = true;
            _rightWheelSteerLockController.Position = value * wheelSteerMod;

            _rightWheelSteerActive = true;
        }


        public void SetLeftWheelLean(float value)
        {
            _leftWheelLeanLockController.Enable = false;

            SetHingeSpeed(_leftWheelLeanNativeHinge,
                _leftWheelLeanSpeedController, value,
                wheelLeanMod, RPMmod);

            _leftWheelLeanActive = true;
        }

        public void SetRightWheelLean(float value)
        {
            _rightWheelLeanLockController.Enable = false;

            SetHingeSpeed(_rightWheelLeanNativeHinge,
                _rightWheelLeanSpeedController, value,
                wheelLeanMod, RPMmod);

            _rightWheelLeanActive = true;
        }

        /// <summary>
        /// With the link bar held (ReleaseLinkBar false), the drawbar lock is opened and its
        /// zero-speed lock cleared so the drawbar can move along with the cylinder; SetDrawbarShift
        /// later leaves it that way while a lift command is present.
        /// </summary>
        public void SetLeftLiftCylinder(float value)
        {
            _leftLiftCylinderLockController.Enable = false;

            if (ReleaseLinkBar == false)
            {
                _drawbarShiftLockController.Enable = false;
                _drawbarShiftSpeedController.LockAtZeroSpeed = false;
            }

            SetPrismaticSpeed(_leftLiftCylinderNativePrismatic,
                _leftLiftCylinderSpeedController, value,
                liftCylinderMod, RPMmod);

            _leftLiftCylinderActive = true;
        }

        public void SetRightLiftCylinder(float value)
        {
            _rightLiftCylinderLockController.Enable = false;

            if (ReleaseLinkBar == false)
            {
                _drawbarShiftLockController.Enable = false;
                _drawbarShiftSpeedController.LockAtZeroSpeed = false;
            }

            SetPrismaticSpeed(_rightLiftCylinderNativePrismatic,
                _rightLiftCylinderSpeedController, value,
                liftCylinderMod, RPMmod);

            _rightLiftCylinderActive = true;
        }

        public void SetDrawbarShift(float value)
        {
            _drawbarShiftLockController.Enable = false;

            SetPrismaticSpeed(_drawbarShiftNativePrismatic,
                _drawbarShiftSpeedController, value,
                drawbarShiftMod, RPMmod);

            _drawbarShiftActive = true;
        }

        /// <summary>
        /// Digging means the drive train reports forward motion while a terrain contact carries the
        /// "Bucket" tag.
        /// </summary>
        private bool CheckIsBladeDigging() =>
            _driveTrain.IsGoingForward() &&
            collisionWithTerrain.ContactHasTag("Bucket");

        /// <summary>
        /// Drives a blade-structure strut by speed; only SetBucketStructureRight() calls this, with
        /// the negated right lift command while the link bar is released.
        /// </summary>
        public void SetBucketStructureRight(float value)
        {
            _bucketStructureRightLockController.Enable = false;

            SetPrismaticSpeed(_bucketStructureRightNativePrismatic,
                _bucketStructureRightSpeedController, value,
                bucketStructureAuxMod, RPMmod);

            _bucketStructureRightActive = true;
        }

        public void SetBucketStructureLeft(float value)
        {
            _bucketStructureLeftLockController.Enable = false;

            SetPrismaticSpeed(_bucketStructureLeftNativePrismatic,
                _bucketStructureLeftSpeedController, value,
                bucketStructureAuxMod, RPMmod);

            _bucketStructureLeftActive = true;
        }

        #endregion

        #region Abstract-Methods

        /// <summary>
        /// Each block runs only when its constraint is assigned and collects that joint's speed,
        /// lock, native and range controllers. The bucket-structure blocks also snapshot their
        /// range limits for GetLinkBarPosition. _init is raised at the end, and Update waits for
        /// it.
        /// </summary>
        protected override void InitializeConstraintsReferences()
        {

            if (MoldboardTipPrismatic)
            {
                _moldboardTipSpeedController = GetTargetSpeedController(MoldboardTipPrismatic);
                _moldboardTipLockController = GetLockController(MoldboardTipPrismatic);
                _moldboardTipNativePrismatic = InitializeNativePrismatic(MoldboardTipPrismatic);
                _moldboardTipRangeController = MoldboardTipPrismatic.GetController<RangeController>();
            }
            if (MoldboardSideShiftPrismatic)
            {
                _moldboardSideShiftSpeedController = GetTargetSpeedController(MoldboardSideShiftPrismatic);
                _moldboardSideShiftLockController = GetLockController(MoldboardSideShiftPrismatic);
                _moldboardSideShiftNativePrismatic = InitializeNativePrismatic(MoldboardSideShiftPrismatic);
                _moldboardSideShiftRangeController = MoldboardSideShiftPrismatic.GetController<RangeController>();
            }
            if (CircleRotationHinge)
            {
                _circleRotationSpeedController = GetTargetSpeedController(CircleRotationHinge);
                _circleRotationLockController = GetLockController(CircleRotationHinge);
                _circleRotationNativeHinge = InitializeNativeHinge(CircleRotationHinge);
                _circleRotationRangeController = CircleRotationHinge.GetController<RangeController>();
            }

            if (ArticulationHinge)
            {
                _articulationSpeedController = GetTargetSpeedController(ArticulationHinge);
                _articulationLockController = GetLockController(ArticulationHinge);
                _articulationNativeHinge = InitializeNativeHinge(ArticulationHinge);
                _articulationRangeController = ArticulationHinge.GetController<RangeController>();
            }
            if (LeftWheelSteerHinge)
            {
                _leftWheelSteerSpeedController = GetTargetSpeedController(LeftWheelSteerHinge);
                _leftWheelSteerLockController = GetLockController(LeftWheelSteerHinge);
                _leftWheelSteerNativeHinge = InitializeNativeHinge(LeftWheelSteerHinge);
                _leftWheelSteerRangeController = LeftWheelSteerHinge.GetController<RangeController>();
            }
            if (RightWheelSteerHinge)
            {
                _rightWheelSteerSpeedController = GetTargetSpeedController(RightWheelSteerHinge);
                _rightWheelSteerLockController = GetLockController(RightWheelSteerHinge);
                _rightWheelSteerNativeHinge = InitializeNativeHinge(RightWheelSteerHinge);
                _rightWheelSteerRangeController = RightWheelSteerHinge.GetController<RangeController>();
            }
            if (LeftWheelLeanHinge)
            {
                _leftWheelLeanSpeedController = GetTargetSpeedController(LeftWheelLeanHinge);
                _leftWheelLeanLockController = GetLockController(LeftWheelLeanHinge);
                _leftWheelLeanNativeHinge = InitializeNativeHinge(LeftWheelLeanHinge);
                _leftWheelLeanRangeController = LeftWheelLeanHinge.GetController<RangeController>();
            }
            if (RightWheelLeanHinge)
            {
                _rightWheelLeanSpeedController = GetTargetSpeedController(RightWheelLeanHinge);
                _rightWheelLeanLockController = GetLockController(RightWheelLeanHinge);
                _rightWheelLeanNativeHinge = InitializeNativeHinge(RightWheelLeanHinge);
                _rightWheelLeanRangeController = RightWheelLeanHinge.GetController<RangeController>();
            }
            if (LeftLiftCylinderPrismatic)
            {
                _leftLiftCylinderSpeedController = GetTargetSpeedController(LeftLiftCylinderPrismatic);
                _leftLiftCylinderLockController = GetLockController(LeftLiftCylinderPrismatic);
                _leftLiftCylinderNativePrismatic = InitializeNativePrismatic(LeftLiftCylinderPrismatic);
                _leftLiftCylinderRangeController = LeftLiftCylinderPrismatic.GetController<RangeController>();
            }
            if (RightLiftCylinderPrismatic)
            {
                _rightLiftCylinderSpeedController = GetTargetSpeedController(RightLiftCylinderPrismatic);
                _rightLiftCylinderLockController = GetLockController(RightLiftCylinderPrismatic);
                _rightLiftCylinderNativePrismatic = InitializeNativePrismatic(RightLiftCylinderPrismatic);
                _rightLiftCylinderRangeController = RightLiftCylinderPrismatic.GetController<RangeController>();
            }
            // The block is gated by DrawbarShiftHinge, but all four drawbar controllers come from
            // DrawbarShiftPrismatic.
            if (DrawbarShiftHinge)
            {
                _drawbarShiftSpeedController = GetTargetSpeedController(DrawbarShiftPrismatic);
                _drawbarShiftLockController = GetLockController(DrawbarShiftPrismatic);
                _drawbarShiftNativePrismatic = InitializeNativePrismatic(DrawbarShiftPrismatic);
                _drawbarShiftRangeController = DrawbarShiftPrismatic.GetController<RangeController>();
            }
            if (BucketStructureRightPrismatic)
            {
                _bucketStructureRightSpeedController = GetTargetSpeedController(BucketStructureRightPrismatic);
                _bucketStructureRightLockController = GetLockController(BucketStructureRightPrismatic);
                _bucketStructureRightNativePrismatic = InitializeNativePrismatic(BucketStructureRightPrismatic);
                _bucketStructureRightRangeController = BucketStructureRightPrismatic.GetController<RangeController>();
                //Set the state of the range of the auxiliary blade struts controller
                _bucketStructureRightRangeMin = _bucketStructureRightRangeController.Range.Min;
                _bucketStructureRightRangeMax = _bucketStructureRightRangeController.Range.Max;
            }
            if (BucketStructureLeftPrismatic)
            {
                _bucketStructureLeftSpeedController = GetTargetSpeedController(BucketStructureLeftPrismatic);
                _bucketStructureLeftLockController = GetLockController(BucketStructureLeftPrismatic);
                _bucketStructureLeftNativePrismatic = InitializeNativePrismatic(BucketStructureLeftPrismatic);
                _bucketStructureLeftRangeController = BucketStructureLeftPrismatic.GetController<RangeController>();
                _bucketStructureLeftRangeMin = _bucketStructureLeftRangeController.Range.Min;
                _bucketStructureLeftRangeMax = _bucketStructureLeftRangeController.Range.Max;
            }

            // Raised only after every assigned joint has its controllers, because Update returns
            // early until this is set.
            _init = true;
        }

        /// <summary>
        /// Locks all thirteen joints; each Lock method is a no-op for a joint whose lock controller
        /// is already enabled.
        /// </summary>
        protected override void LockConstraints()
        {
            LockMoldboardTip();
            LockMoldboardSideShift();
            LockCircleRotation();
            LockArticulationRotation();
            LockLeftWheelSteer();
            LockRightWheelSteer();
            LockLeftWheelLean();
            LockRightWheelLean();
            LockLeftLiftCylinder();
            LockRightLiftCylinder();
            LockDrawbarShift();
            LockBucketStructureRight();
            LockBucketStructureLeft();
        }

        /// <summary>
        /// Order matters. The lift cylinders run before SetDrawbarShift so their drawbar unlocking
        /// is already in place when SetDrawbarShift returns early, and EnableAutoCenter follows the
        /// articulation setter so auto-centring wins.
        /// </summary>
        protected override void SetConstraintsSpeed()
        {
            SetMoldboardTipSpeed();
            SetMoldboardSideShiftSpeed();
            SetCircleRotationSpeed();
            SetArticulationRotationSpeed();
            SetLeftWheelSteer();
            SetRightWheelSteer();
            SetLeftWheelLean();
            SetRightWheelLean();
            SetLeftLiftCylinder();
            SetRightLiftCylinder();
            SetDrawbarShift();
            EnableAutoCenter(NormalizedArticulationAutoCenterCmd);
            SetBucketStructureRight();
            SetBucketStructureLeft();
            
            // Runs last, so the new lift-cylinder ranges and link bar position take effect on the
            // next call, not this one.
            UpdateLinkBarPosition();
        }

        /// <summary>
        /// Hands each joint with its speed and lock controllers to the base ResetConstraint; the
        /// drawbar entry passes DrawbarShiftHinge as its constraint.
        /// </summary>
        protected override void ControllerConstraintsReset()
        {
            ResetConstraint(MoldboardTipPrismatic, _moldboardTipSpeedController, _moldboardTipLockController);
            ResetConstraint(MoldboardSideShiftPrismatic, _moldboardSideShiftSpeedController, _moldboardSideShiftLockController);
            ResetConstraint(CircleRotationHinge, _circleRotationSpeedController, _circleRotationLockController);
            ResetConstraint(ArticulationHinge, _articulationSpeedController, _articulationLockController);
            ResetConstraint(LeftWheelSteerHinge, _leftWheelSteerSpeedController, _leftWheelSteerLockController);
            ResetConstraint(RightWheelSteerHinge, _rightWheelSteerSpeedController, _rightWheelSteerLockController);
            ResetConstraint(LeftWheelLeanHinge, _leftWheelLeanSpeedController, _leftWheelLeanLockController);
            ResetConstraint(RightWheelLeanHinge, _rightWheelLeanSpeedController, _rightWheelLeanLockController);
            ResetConstraint(LeftLiftCylinderPrismatic, _leftLiftCylinderSpeedController, _leftLiftCylinderLockController);
            ResetConstraint(RightLiftCylinderPrismatic, _rightLiftCylinderSpeedController, _rightLiftCylinderLockController);
            ResetConstraint(DrawbarShiftHinge, _drawbarShiftSpeedController, _drawbarShiftLockController);
            ResetConstraint(BucketStructureRightPrismatic, _bucketStructureRightSpeedController, _bucketStructureRightLockController);
            ResetConstraint(BucketStructureLeftPrismatic, _bucketStructureLeftSpeedController, _bucketStructureLeftLockController);
        }
        #endregion

        #region Lock[Constraints]

        /// <summary>
        /// Each Lock method follows one pattern: skip if already locked, otherwise pass the joint
        /// and both controllers to LockConstraint and clear the active flag. The early return keeps
        /// repeated per-frame calls from locking again.
        /// </summary>
        void LockMoldboardTip()
        {

            if (_moldboardTipLockController.Enable)
                return;

            LockConstraint(MoldboardTipPrismatic,
                _moldboardTipSpeedController,
                _moldboardTipLockController);

            _moldboardTipActive = false;
        }

        void LockMoldboardSideShift()
        {

            if (_moldboardSideShiftLockController.Enable)
                return;

            LockConstraint(MoldboardSideShiftPrismatic,
                _moldboardSideShiftSpeedController,
                _moldboardSideShiftLockController);

            _moldboardSideShiftActive = false;
        }

        void LockCircleRotation()
        {

            if (_circleRotationLockController.Enable)
                return;

            LockConstraint(CircleRotationHinge,
                _circleRotationSpeedController,
                _circleRotationLockController);

            _circleRotationActive = false;
        }

        void LockArticulationRotation()
        {

            if (_articulationLockController.Enable)
                return;

            LockConstraint(ArticulationHinge,
                _articulationSpeedController,
                _articulationLockController);

            _articulationActive = false;
        }

        /// <summary>
        /// SetLeftWheelSteer leaves the lock controller enabled, so after any steer command this
        /// returns early and the wheel holds its commanded position instead.
        /// </summary>
        void LockLeftWheelSteer()
        {
            if (_leftWheelSteerLockController.Enable)
                return;

            LockConstraint(LeftWheelSteerHinge,
                _leftWheelSteerSpeedController,
                _leftWheelSteerLockController);

            _leftWheelSteerActive = false;
        }

        void LockRightWheelSteer()
        {
            if (_rightWheelSteerLockController.Enable)
                return;

            LockConstraint(RightWheelSteerHinge,
                _rightWheelSteerSpeedController,
                _rightWheelSteerLockController);

            _rightWheelSteerActive = false;
        }

        void LockLeftWheelLean()
        {

            if (_leftWheelLeanLockController.Enable)
                return;

            LockConstraint(LeftWheelLeanHinge,
                _leftWheelLeanSpeedController,
                _leftWheelLeanLockController);

            _leftWheelLeanActive = false;
        }

        void LockRightWheelLean()
        {

            if (_rightWheelLeanLockController.Enable)
                return;

            LockConstraint(RightWheelLeanHinge,
                _rightWheelLeanSpeedController,
                _rightWheelLeanLockController);

            _rightWheelLeanActive = false;
        }

        void LockLeftLiftCylinder()
        {

            if (_leftLiftCylinderLockController.Enable)
                return;


            LockConstraint(LeftLiftCylinderPrismatic,
                _leftLiftCylinderSpeedController,
                _leftLiftCylinderLockController);

            _leftLiftCylinderActive = false;
        }

        void LockRightLiftCylinder()
        {

            if (_rightLiftCylinderLockController.Enable)
                return;

            LockConstraint(RightLiftCylinderPrismatic,
                _rightLiftCylinderSpeedController,
                _rightLiftCylinderLockController);

            _rightLiftCylinderActive = false;
        }

        /// <summary>
        /// Locks through DrawbarShiftPrismatic, matching where the drawbar's controllers were taken
        /// from.
        /// </summary>
        void LockDrawbarShift()
        {

            if (_drawbarShiftLockController.Enable)
                return;

            LockConstraint(DrawbarShiftPrismatic,
                _drawbarShiftSpeedController,
                _drawbarShiftLockController);

            _drawbarShiftActive = false;
        }

        void LockBucketStructureLeft()
        {
            if (_bucketStructureLeftLockController.Enable)
                return;

            LockConstraint(BucketStructureLeftPrismatic,
                _bucketStructureLeftSpeedController,
                _bucketStructureLeftLockController);

            _bucketStructureLeftActive = false;
        }

        void LockBucketStructureRight()
        {
            if (_bucketStructureRightLockController.Enable)
                return;

            LockConstraint(BucketStructureRightPrismatic,
                _bucketStructureRightSpeedController,
                _bucketStructureRightLockController);

            _bucketStructureRightActive = false;
        }
        #endregion

        #region Set[Constraints]

        /// <summary>
        /// The tip moves only when HasValue accepts the command and the joint is at neither range
        /// end in that command's direction; otherwise it is locked.
        /// </summary>
        void SetMoldboardTipSpeed()
        {

            //Checks for null values in InputData
            if (HasValue(NormalizedMoldboardTipSpeedCmd) &&
                !IsConstraintOnMaxRange(MoldboardTipPrismatic, NormalizedMoldboardTipSpeedCmd, _moldboardTipRangeController) &&
                !IsConstraintOnMinRange(MoldboardTipPrismatic, NormalizedMoldboardTipSpeedCmd, _moldboardTipRangeController))
            {
                SetMoldboardTip(NormalizedMoldboardTipSpeedCmd);
            }
            else
            {
                LockMoldboardTip();
            }

        }

        /// <summary>
        /// A sign change locks the side shift for one frame, because Mathf.Sign returns 1 for 0.
        /// For example, last 0.5 then -0.3 gives 1 versus -1, so the shift locks; the next frame's
        /// -0.3 matches and it moves. Going from 0 to -0.4 also costs one locked frame.
        /// </summary>
        void SetMoldboardSideShiftSpeed()
        {

            var lastSign = Mathf.Sign(lastMoldboardSideShiftValue);

            //Checks for null values in InputData
            if (HasValue(NormalizedMoldboardSideShiftSpeedCmd)
                && lastSign == Mathf.Sign(NormalizedMoldboardSideShiftSpeedCmd)
                && !IsConstraintOnMaxRange(MoldboardSideShiftPrismatic, NormalizedMoldboardSideShiftSpeedCmd, _moldboardSideShiftRangeController) &&
                !IsConstraintOnMinRange(MoldboardSideShiftPrismatic, NormalizedMoldboardSideShiftSpeedCmd, _moldboardSideShiftRangeController)
                )
            {
                SetMoldboardSideShift(NormalizedMoldboardSideShiftSpeedCmd);
            }
            else
            {
                LockMoldboardSideShift();
            }

            // Stored on every call, including locked ones, so the sign comparison always uses the
            // immediately preceding command.
            lastMoldboardSideShiftValue = NormalizedMoldboardSideShiftSpeedCmd;
        }

        /// <summary>
        /// Circle rotation is refused while both blade corners are below ground level; otherwise it
        /// uses the same one-frame sign-change lock as the side shift.
        /// </summary>
        void SetCircleRotationSpeed()
        {
            var lastSign = Mathf.Sign(lastCircleRotationValue);

            if (!IsBladeInFullContact())
            {

                //Checks for null values in InputData
                if (HasValue(NormalizedCircleRotationSpeedCmd) &&
                    lastSign == Mathf.Sign(NormalizedCircleRotationSpeedCmd)
                    &&
                    !IsConstraintOnMaxRange(CircleRotationHinge, NormalizedCircleRotationSpeedCmd, _circleRotationRangeController)
                    && !IsConstraintOnMinRange(CircleRotationHinge, NormalizedCircleRotationSpeedCmd, _circleRotationRangeController))
                {
                    SetCircleRotation(NormalizedCircleRotationSpeedCmd);
                }
                else
                {
                    LockCircleRotation();
                }
            }
            else
            {
                LockCircleRotation();
            }

            // Updated even while the blade is in full contact, so the sign check stays current
            // when contact ends.
            lastCircleRotationValue = NormalizedCircleRotationSpeedCmd;
        }

        /// <summary>
        /// Applies the articulation command when it passes the value and range checks; otherwise
        /// the articulation is relocked unless auto-centre is requested.
        /// </summary>
        void SetArticulationRotationSpeed()
        {
            //Checks for null values in InputData
            if (HasValue(NormalizedArticulationCmd) &&
                !IsConstraintOnMaxRange(ArticulationHinge, NormalizedArticulationCmd, _articulationRangeController) &&
                !IsConstraintOnMinRange(ArticulationHinge, NormalizedArticulationCmd, _articulationRangeController)
            )
            {
                SetArticulationRotation(NormalizedArticulationCmd);
            }
            else
            {
                // Leaves the lock controller as EnableAutoCenter sets it later in
                // SetConstraintsSpeed, instead of relocking at the current angle.
                if (NormalizedArticulationAutoCenterCmd)
                    return;

                // Forcing the lock off first defeats LockArticulationRotation's early return, so
                // LockConstraint runs again on every idle frame rather than keeping a lock left
                // over from auto-centre at position 0.
                _articulationLockController.Enable = false;
                LockArticulationRotation();
            }
        }

        /// <summary>
        /// Both steer setters use NormalizedSteer; failing the checks falls back to
        /// LockLeftWheelSteer, which normally returns early because steering keeps its lock
        /// enabled.
        /// </summary>
        void SetLeftWheelSteer()
        {

            //Checks for null values in InputData
            if ((HasValue(NormalizedSteer) &&
                 !IsConstraintOnMaxRange(LeftWheelSteerHinge, NormalizedSteer, _leftWheelSteerRangeController) &&
                 !IsConstraintOnMinRange(LeftWheelSteerHinge, NormalizedSteer, _leftWheelSteerRangeController)))
            {
                SetLeftWheelSteer(NormalizedSteer);
            }
            else
            {
                LockLeftWheelSteer();
            }
        }

        void SetRightWheelSteer()
        {
            //Checks for null values in InputData
            if ((HasValue(NormalizedSteer) &&
                 !IsConstraintOnMaxRange(RightWheelSteerHinge, NormalizedSteer, _rightWheelSteerRangeController) &&
                 !IsConstraintOnMinRange(RightWheelSteerHinge, NormalizedSteer, _rightWheelSteerRangeController)))
            {
                SetRightWheelSteer(NormalizedSteer);
            }
            else
            {
                LockRightWheelSteer();
            }
        }

        /// <summary>
        /// Both lean hinges take NormalizedFrontWheelsLeanCmd, each checked against its own range
        /// controller.
        /// </summary>
        void SetLeftWheelLean()
        {
            //Checks for null values in InputData
            if ((HasValue(NormalizedFrontWheelsLeanCmd) &&
                 !IsConstraintOnMaxRange(LeftWheelLeanHinge, NormalizedFrontWheelsLeanCmd, _leftWheelLeanRangeController) &&
                 !IsConstraintOnMinRange(LeftWheelLeanHinge, NormalizedFrontWheelsLeanCmd, _leftWheelLeanRangeController)))
            {
                SetLeftWheelLean(NormalizedFrontWheelsLeanCmd);
            }
            else
            {
                LockLeftWheelLean();
            }
        }

        void SetRightWheelLean()
        {
            //Checks for null values in InputData
            if ((HasValue(NormalizedFrontWheelsLeanCmd) &&
                 !IsConstraintOnMaxRange(RightWheelLeanHinge, NormalizedFrontWheelsLeanCmd, _rightWheelLeanRangeController) &&
                 !IsConstraintOnMinRange(RightWheelLeanHinge, NormalizedFrontWheelsLeanCmd, _rightWheelLeanRangeController)))
            {
                SetRightWheelLean(NormalizedFrontWheelsLeanCmd);
            }
            else
            {
                LockRightWheelLean();
            }
        }

        /// <summary>
        /// The inner test reads as !ReleaseLinkBar || (position not -1 and not 1), since &amp;&amp;
        /// binds tighter than ||. With the link bar held, the cylinder always moves; when released,
        /// it moves only while the link bar is short of either end stop. Any other case re-enables
        /// the drawbar speed controller and locks the cylinder.
        /// </summary>
        void SetLeftLiftCylinder()
        {

            //Checks for null values in InputData
            if (HasValue(NormalizedLeftLiftCylinderCmd) &&
                !IsConstraintOnMaxRange(LeftLiftCylinderPrismatic, NormalizedLeftLiftCylinderCmd, _leftLiftCylinderRangeController) &&
                !IsConstraintOnMinRange(LeftLiftCylinderPrismatic, NormalizedLeftLiftCylinderCmd, _leftLiftCylinderRangeController)
            )
            {
                //Check if the linkbar needs to move with the "lift cylinder"
                if (!ReleaseLinkBar || _linkBarPostion != -1 && _linkBarPostion != 1)
                {
                    SetLeftLiftCylinder(NormalizedLeftLiftCylinderCmd);
                    return;
                }
            }

            // Reached on every non-moving path, including a valid command blocked by a link-bar
            // end stop.
            _drawbarShiftSpeedController.Enable = true;
            LockLeftLiftCylinder();
        }

        /// <summary>
        /// Mirror of SetLeftLiftCylinder for the right side, with the same operator precedence and
        /// end-stop rule.
        /// </summary>
        void SetRightLiftCylinder()
        {

            //Checks for null values in InputData
            if (HasValue(NormalizedRightLiftCylinderCmd) &&
                !IsConstraintOnMaxRange(RightLiftCylinderPrismatic, NormalizedRightLiftCylinderCmd, _rightLiftCylinderRangeController) &&
                !IsConstraintOnMinRange(RightLiftCylinderPrismatic, NormalizedRightLiftCylinderCmd, _rightLiftCylinderRangeController)
            )
            {
                //Check if the linkbar needs to move with the "lift cylinder"
                if (!ReleaseLinkBar || _linkBarPostion != 1 && _linkBarPostion != -1)
                {
                    SetRightLiftCylinder(NormalizedRightLiftCylinderCmd);
                    return;
                }
            }

            _drawbarShiftSpeedController.Enable = true;
            LockRightLiftCylinder();
        }

        /// <summary>
        /// Priority order: a valid drawbar command; then, with the link bar released and short of
        /// its end stops, the right lift command; then, with the link bar held and any lift command
        /// present, no change, keeping the unlocking done by the lift-cylinder setters; otherwise
        /// lock.
        /// </summary>
        void SetDrawbarShift()
        {
            //Check if the link bar operation is initialized by the user(release the link bar)
            if (HasValue(NormalizedDrawbarShiftCmd) &&
                !IsConstraintOnMaxRange(DrawbarShiftPrismatic, NormalizedDrawbarShiftCmd, _drawbarShiftRangeController) &&
                !IsConstraintOnMinRange(DrawbarShiftPrismatic, NormalizedDrawbarShiftCmd, _drawbarShiftRangeController)
            )
            {
                SetDrawbarShift(NormalizedDrawbarShiftCmd);
            }
            else if (ReleaseLinkBar && HasValue(NormalizedRightLiftCylinderCmd) &&
                     (_linkBarPostion != 1 && _linkBarPostion != -1))
            {
                // Only the right lift command drives the drawbar here; the left command has no
                // effect on it.
                SetDrawbarShift(NormalizedRightLiftCylinderCmd);
            }
            else if (!ReleaseLinkBar && (HasValue(NormalizedLeftLiftCylinderCmd) || HasValue(NormalizedRightLiftCylinderCmd)))
                return;
            else
                LockDrawbarShift();
        }

        /// <summary>
        /// Only while the link bar is released, the negated left lift command drives the left
        /// strut, so a lift command of 0.4 becomes a strut command of -0.4, checked against the
        /// strut's own range.
        /// </summary>
        void SetBucketStructureLeft()
        {
            if (ReleaseLinkBar && HasValue(-NormalizedLeftLiftCylinderCmd) &&
                !IsConstraintOnMaxRange(BucketStructureLeftPrismatic, -NormalizedLeftLiftCylinderCmd, _bucketStructureLeftRangeController) &&
                !IsConstraintOnMinRange(BucketStructureLeftPrismatic, -NormalizedLeftLiftCylinderCmd, _bucketStructureLeftRangeController)
            )
            {
                SetBucketStructureLeft(-NormalizedLeftLiftCylinderCmd);
            }
            else
            {
                LockBucketStructureLeft();
            }
        }

        /// <summary>
        /// Right-side mirror of SetBucketStructureLeft, using the negated right lift command.
        /// </summary>
        void SetBucketStructureRight()
        {
            if (ReleaseLinkBar && HasValue(-NormalizedRightLiftCylinderCmd) &&
                !IsConstraintOnMaxRange(BucketStructureRightPrismatic, -NormalizedRightLiftCylinderCmd, _bucketStructureRightRangeController) &&
                !IsConstraintOnMinRange(BucketStructureRightPrismatic, -NormalizedRightLiftCylinderCmd, _bucketStructureRightRangeController)
            )
            {
                SetBucketStructureRight(-NormalizedRightLiftCylinderCmd);
            }
            else
            {
                LockBucketStructureRight();
            }
        }

        /// <summary>
        /// Checks if the blade is in contact with terrain.
        /// </summary>
        public bool IsBladeInFullContact()
        {
            // Contact means below the reference height; a corner exactly level with
            // groundLevelReference does not count.
            bool leftCornerContact = leftCornerTransform.position.y < groundLevelReference.position.y;
            bool rightCornerContact = rightCornerTransform.position.y < groundLevelReference.position.y;

            // Non-short-circuit & evaluates both comparisons; the result is true only when both
            // corners are under ground level.
            return leftCornerContact & rightCornerContact;
        }

        /// <summary>
        /// Updates the link bar postion accordingly with the commands sent to the grader.
        /// </summary>
        private void UpdateLinkBarPosition()
        {
            // GetCurrentAngle gives each strut's current joint position, which feeds the range
            // curves and the link-bar fraction.
            float rightAngle = BucketStructureRightPrismatic.GetCurrentAngle();
            float leftAngle = BucketStructureLeftPrismatic.GetCurrentAngle();

            //Check if an update is necessary
            if (_lastBucketStructureAngle == rightAngle)
                return;

            _lastBucketStructureAngle = rightAngle;

            //Update the lift cylinders ranges
            SetLeftAndRightCylinderRanges(rightAngle);

            //update the posiontion
            _linkBarPostion = GetLinkBarPosition(rightAngle, leftAngle);

        }

        /// <summary>
        /// Both lift cylinders get the same range, read from the two curves at the right strut
        /// position.
        /// </summary>
        private void SetLeftAndRightCylinderRanges(float rightAngle)
        {
            float min = _rangeMinCurve.Evaluate(rightAngle);
            float max = _rangeMaxCurve.Evaluate(rightAngle);

            RangeReal vRange = new RangeReal(min, max);
            _rightLiftCylinderRangeController.Range = vRange;
            _leftLiftCylinderRangeController.Range = vRange;
        }

        /// <summary>
        /// Calculates the link bar position by comparing the right and left cylinders of the link bar.
        /// </summary>
        private float GetLinkBarPosition(float rightAngle, float leftAngle)
        {
            // Each strut's position becomes a fraction of its captured range. For example, with
            // both ranges 0 to 1, right 0.25 and left 0.82 give 0.82 - 0.25 = 0.57; then 5.7
            // rounds to 6, so the result is 0.6.
            float rightPer = (rightAngle - _bucketStructureRightRangeMin) / (_bucketStructureRightRangeMax - _bucketStructureRightRangeMin);
            float leftPer = (leftAngle - _bucketStructureLeftRangeMin) / (_bucketStructureLeftRangeMax - _bucketStructureLeftRangeMin);

            //Get value that varries from -1 to 1
            return Mathf.Round((leftPer - rightPer) * 10f) / 10f;
            
        }
        #endregion


        #region Utilities
        //MoldboardSideShift
        bool IsMoldboardSideShiftInRange()
        {
            // These helpers wrap the base IsConstraintInRange with a joint and its range
            // controller; the Is...Active properties rely on the first four.
            return IsConstraintInRange(MoldboardSideShiftPrismatic, _moldboardSideShiftRangeController);
        }

        //CircleRotation
        bool IsCircleRotationInRange()
        {
            return IsConstraintInRange(CircleRotationHinge, _circleRotationRangeController);
        }

        //MoldboardTip
        bool IsMoldboardTipInRange()
        {
            return IsConstraintInRange(MoldboardTipPrismatic, _moldboardTipRangeController);
        }

        //Articulation
        bool IsArticulationAutoCenterInRange()
        {
            return IsConstraintInRange(ArticulationHinge, _articulationRangeController);
        }

        //LeftWheelSteer
        bool IsLeftWheelSteer()
        {
            return IsConstraintInRange(LeftWheelSteerHinge, _leftWheelSteerRangeController);
        }

        //RightWheelSteer
        bool IsRightWheelSteer()
        {
            return IsConstraintInRange(RightWheelSteerHinge, _rightWheelSteerRangeController);
        }

        //LeftWheelLean
        bool IsLeftWheelLean()
        {
            return IsConstraintInRange(LeftWheelLeanHinge, _leftWheelLeanRangeController);
        }

        //RightWheelLean
        bool IsRightWheelLean()
        {
            return IsConstraintInRange(RightWheelLeanHinge, _rightWheelLeanRangeController);
        }

        //LeftLiftCylinder
        bool IsLeftLiftCylinder()
        {
            return IsConstraintInRange(LeftLiftCylinderPrismatic, _leftLiftCylinderRangeController);
        }

        //RightLiftCylinder
        bool IsRightLiftCylinder()
        {
            return IsConstraintInRange(RightLiftCylinderPrismatic, _rightLiftCylinderRangeController);
        }

        //DrawbarShift
        bool IsDrawbarShift()
        {
            return IsConstraintInRange(DrawbarShiftHinge, _drawbarShiftRangeController);
        }

        /// <summary>
        /// Only a true value does anything. It switches the articulation speed controller off,
        /// clears its zero-speed lock, and holds the lock controller at position 0, steering the
        /// articulation back to centre.
        /// </summary>
        void EnableAutoCenter(bool value)
        {
            if (value)
            {
                _articulationSpeedController.Enable = false;
                _articulationSpeedController.LockAtZeroSpeed = false;

                _articulationLockController.Enable = true;
                _articulationLockController.Position = 0;
            }

        }

        /// <summary>
        /// Check if there is collision between left/right bucket pivot and left/right cabin pivot
        /// </summary>
        public bool CheckCollisionWithLadder()
        {
            // A hit means either side's bucket pivot is within ladderDistanceThreshold of its
            // cabin pivot; with the default 0.6, a distance of 0.5 on one side alone returns true.
            var distanceBetweenTheLeftSidePivots =
                Vector3.Distance(leftBucketPivot.position, leftCabinPivot.position);
            var distanceBetweenTheRightSidePivots =
                Vector3.Distance(rightBucketPivot.position, rightCabinPivot.position);

            return distanceBetweenTheLeftSidePivots <= ladderDistanceThreshold ||
                   distanceBetweenTheRightSidePivots <= ladderDistanceThreshold;
        }

        /// <summary>
        /// Check if there is a collision between the front wheels and the pivots of the blade. 
        /// </summary>
        public bool CheckCollisionWithWheel()
        {
            // Same test against the front wheels using wheelDistanceThreshold; with the default 1,
            // a pivot 0.9 from its wheel returns true.
            float distanceBetweenTheLeftSidePivots =
                Vector3.Distance(leftBucketPivot.position, leftFrontWheel.position);
            float distanceBetweenTheRightSidePivots =
                Vector3.Distance(rightBucketPivot.position, rightFrontWheel.position);
            
            return distanceBetweenTheLeftSidePivots <= wheelDistanceThreshold ||
                   distanceBetweenTheRightSidePivots <= wheelDistanceThreshold ;
        }
        #endregion


    }
}
