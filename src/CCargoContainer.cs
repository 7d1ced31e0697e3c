/*
 * Holds a cargo amount and its ratio to maxCargo, and recomputes the ratio on every change made
 * through SetCargo, which subclasses may override.
 */
using UnityEngine;

public class CCargoContainer : MonoBehaviour
{
    protected float cargo;
    protected float ratio;
    protected float maxCargo;

    public float GetCargoRatio
    {
        get { return ratio; }
    }

    public virtual void SetCargo(float newCargo)
    {
        cargo = newCargo;
        // The ratio is 0 when the maximum is zero, negative or infinite; for example, 5 of 20
        // gives 0.25.
        ratio = maxCargo > 0 && !float.IsInfinity(maxCargo) ? cargo / maxCargo : 0;
    }

    public float AddCargo(float addCargo, bool canBeLoadedWhenFull = false)
    {
        // Cargo never drops below zero, and unless canBeLoadedWhenFull is set it is capped at
        // maxCargo: cargo 8, max 10, add 5 gives 10 and returns 2.
        float newCargo = Mathf.Max(0, cargo + addCargo);
        if (!canBeLoadedWhenFull)
        {
            newCargo = Mathf.Min(newCargo, maxCargo);
        }
        float applied = newCargo - cargo;
        if (applied != 0)
        {
            SetCargo(newCargo);
        }
        return applied;
    }

    public void SetCargoRatioFromOthers(float newRatio)
    {
        // For example, ratio 0.5 with a maximum of 40 sets cargo to 20.
        SetCargo(newRatio * maxCargo);
    }
}
