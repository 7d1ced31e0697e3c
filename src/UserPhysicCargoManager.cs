/*
 * Cargo manager for a physics-driven vehicle that flags unloading when its mass drops between
 * frames; both zone checks always report false.
 */
using UnityEngine;

public class UserPhysicCargoManager : PhysicCargoManager, DeformableTerrainsCargoManager
{
    [SerializeField] private UnloadZoneChecker _checker;
    public bool IsUnloading { get; private set; } = false;
    private float prevMass = 0.0f;
    public bool IsInRightZone()
    {
        return false;
    }
    public bool IsUnloadingAtSafeHeight()
    {
        return false;  //Not neccesary for vehicles that can't unload
    }
    
    protected override void Start()
    {
        base.Start();
    }

    private void Update()
    {
        IsUnloading = false;
        // IsUnloading holds only on a frame where mass fell: 1200 then 1150 gives true, and the
        // next frame gives false unless mass falls again.
        if (mass != prevMass)
        {
            IsUnloading = mass < prevMass;
            prevMass = this.mass;
        }
    }
}
