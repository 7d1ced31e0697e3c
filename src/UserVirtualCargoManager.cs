/*
 * Simulates cargo for a user vehicle without physical cargo. Each frame, five input actions can
 * set the container to fixed fill ratios, and then the vehicle's tilt decides how much cargo to
 * tip out. Whatever the container reports as removed is passed, as sand, to the first unload zone
 * in the checker's list. The input service arrives through Zenject injection and must be set
 * before Update runs.
 */
using UnityEngine;
using Rewired;
using TellaDor.Services;
using Zenject;

public class UserVirtualCargoManager : MonoBehaviour, DeformableTerrainsCargoManager
{
    [SerializeField] private UnloadZoneChecker _checker;
    [Rewired.ActionIdProperty(typeof(RewiredActions))] private int weight0 = RewiredActions.SetCargo0;
    [Rewired.ActionIdProperty(typeof(RewiredActions))] private int weight25 = RewiredActions.SetCargo25;
    [Rewired.ActionIdProperty(typeof(RewiredActions))] private int weight50 = RewiredActions.SetCargo50;
    [Rewired.ActionIdProperty(typeof(RewiredActions))] private int weight75 = RewiredActions.SetCargo75;
    [Rewired.ActionIdProperty(typeof(RewiredActions))] private int weight100 = RewiredActions.SetCargo100;

    public bool IsUnloading { get; private set; } = false;
    public VehicleCargoContainer container;
    private IInputService inputService = null;

    public float cargoUnloadRate = 10000.0f;

    public float degreesToBeginUnload = 45f;
    public float degreesToEndUnload = 80f;

    public Vector3 angleSign;
    private int sign = 0;
    private float inclination = 0f;
    private float inclinationNormalized = 0f;

    [Inject] void Init(IInputService inputService)
    {
        this.inputService = inputService;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        CheckInputs();
        CheckInclination();
    }

    public bool IsInRightZone()
    {
        return false;
    }

    private void CheckInclination()
    {
        // The value AddCargo returns is negated and handed to the zone; IsUnloading becomes true
        // only when that value is negative.
        float unloadCargo = UnloadCargo();
        IsUnloading = false;
        
        if (unloadCargo > 0.0f)
        {
            float newUnload = container.AddCargo(-unloadCargo);
            UpdateUnloadZone(-newUnload);
            IsUnloading = newUnload < 0.0f || IsUnloading;
        }
    }

    /// <summary>
    /// Actions are checked in order, so if several are pressed on one frame the last one wins.
    /// </summary>
    private void CheckInputs()
    {
        if (inputService.GetButtonDown(weight0))
        {
            container.SetCargoRatioFromOthers(0.0f);
        }
        if (inputService.GetButtonDown(weight25))
        {
            container.SetCargoRatioFromOthers(0.25f);
        }
        if (inputService.GetButtonDown(weight50))
        {
            container.SetCargoRatioFromOthers(0.5f);
        }
        if (inputService.GetButtonDown(weight75))
        {
            container.SetCargoRatioFromOthers(0.75f);
        }
        if (inputService.GetButtonDown(weight100))
        {
            container.SetCargoRatioFromOthers(1.0f);
        }
    }

    private float UnloadCargo()
    {
        float unloadAmmount = 0.0f;
        // The sign of the cross product's x component sets the tilt direction. Tilting the other
        // way gives a negative angle, which never reaches the start threshold, so nothing unloads.
        sign = Vector3.Cross(angleSign, transform.up).x > 0.0f ? -1 : 1;
        inclination = sign * Vector3.Angle(Vector3.down, -transform.up);
        if (inclination >= degreesToBeginUnload)
        {
            // Example with start 45, end 80 and rate 10000: a tilt of 62.5 normalizes to 0.5, and
            // a cargo ratio of 0.8 gives clamp(0.8 - 0.5) = 0.3, so 3000 is requested. The amount
            // applies once per Update call.
            inclinationNormalized = (inclination - degreesToBeginUnload) / (degreesToEndUnload - degreesToBeginUnload);
            unloadAmmount = cargoUnloadRate * Mathf.Clamp(container.GetCargoRatio - (1.0f - inclinationNormalized), 0.0f, 1.0f);
        }
        return unloadAmmount;
    }

    private void UpdateUnloadZone(float addedCargo)
    {
        // Only the first zone in the list receives cargo, and only when the list is not empty and
        // the amount is nonzero.
        if (_checker._unloadZoneContainers.Count > 0 && addedCargo != 0.0f)
        {
            _checker._unloadZoneContainers[0].AddCargo(addedCargo, CargoType.SAND);
        }
    }
    public bool IsUnloadingAtSafeHeight()
    {
        return false;  //Not neccesary for vehicles that can't unload
    }
}
