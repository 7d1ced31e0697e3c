/*
 * Declares three components that hold per-cycle statistics: load, average and maximum speed,
 * distance and time. A TruckCargoCycle holds a list of Cycle components, and CyclesManager holds a
 * list of TruckCargoCycle components. The start and finish event methods have empty bodies, so
 * calling them changes nothing. CyclesManager also stores a private CycleType.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cycle : MonoBehaviour
{
    public float load;
    public float avergaSpeed;
    public float maxSpeed;
    public float distance;
    public float time;
    public List<int> infractions;

    public void EventStartCycle()
    {

    }
    public void EventFinshCycle()
    {

    }
}

/// <summary>
/// Top of the nesting, holding aggregate values and the truck cargo cycles.
/// </summary>
public class CyclesManager : MonoBehaviour
{
    public enum CycleType
    { 
        TRUCK_CYCLE,
        HAULING_CYCLE
    }
    public float load;
    public float avergaSpeed;
    public float maxSpeed;
    public float distance;
    public float time;

    private CycleType cycleType;

    public List<TruckCargoCycle> truckCargoCycle;

    public void EventStartTruckCargoCycle()
    {

    }
    public void EventFinshTruckCargoCycle()
    {

    }
}


/// <summary>
/// Groups several Cycle components under one truck cargo run.
/// </summary>
public class TruckCargoCycle : MonoBehaviour
{
    public float load;
    public float avergaSpeed;
    public float maxSpeed;
    public float distance;
    public float time;
    public List<Cycle> cycles;

    public void EventStartTruckCargoCycle()
    {

    }
    public void EventFinshTruckCargoCycle()
    {
    }
}
