/*
 * Cargo container for an unload zone whose capacity and accepted cargo depend on its UnloadZone
 * kind. Start sets the capacity, AddCargo filters by cargo type before passing to the base
 * container, and SetCargo reports each change through OnCargoVariationInZone.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class UnloadZoneContainer: CCargoContainer
{
    public UnloadZone _unloadZone;
    [FormerlySerializedAs("MaxCargo")]
    [Tooltip("Este parametro solo aplica a los camiones dumper de descarga")]
    public float zoneMaxCargo = 100f;
    public float unloadSafeHeight = 5.0f;
    [NonSerialized] public int id;

    [Tooltip("Este parametro solo aplica a los camiones dumper de descarga")]
    public bool canBeLoadedWhenFull = false;

    // Start is called before the first frame update
    void Start()
    {
        // Dumper, sand and rock zones get the finite zoneMaxCargo; every other kind has unlimited
        // capacity and never accepts loading when full.
        if (_unloadZone == UnloadZone.SandDumper ||
            _unloadZone == UnloadZone.RockDumper ||
            _unloadZone == UnloadZone.Sand ||
            _unloadZone == UnloadZone.Rocks)
        {
            maxCargo = zoneMaxCargo;
        }
        else
        {
            maxCargo = Mathf.Infinity;
            canBeLoadedWhenFull = false;
        }
    }

    public void AddCargo(float addCargo, CargoType tCargo)
    {
        // Sand is accepted only by sand zones and rock only by rock zones, while a Crusher zone
        // accepts any type. Cargo that is rejected is dropped without notice.
        if((tCargo == CargoType.SAND && isSandZone()) ||
            (tCargo == CargoType.ROCK && isRockZone()) ||
            (_unloadZone == UnloadZone.Crusher))
        {
            base.AddCargo(addCargo, canBeLoadedWhenFull); 
        }
       
    }

    public delegate void CargoVariationInZone(float addedCargo, UnloadZoneContainer unloadZoneContainer);

    /// <summary>
    /// Starting from an empty delegate lets SetCargo raise the event without a null check.
    /// </summary>
    public event CargoVariationInZone OnCargoVariationInZone = delegate { };
    
    public override void SetCargo(float newCargo)
    {
        // The change is measured before the base call updates cargo: going from 40 to 55 reports
        // 15.
        float diff = newCargo - cargo;
        base.SetCargo(newCargo);
        OnCargoVariationInZone(diff, this);
    }
    
    private float ToTons(float value)
    {
        return value / 1000.0f;
    }
    
    private bool isSandZone()
    {
        return _unloadZone == UnloadZone.SandDumper || _unloadZone == UnloadZone.Sand;
    }
    
    private bool isRockZone()
    {
        return _unloadZone == UnloadZone.RockDumper|| _unloadZone == UnloadZone.Rocks;
    }

    /// <summary>
    /// Disabling empties the zone, which raises the event with the negative of the cargo held.
    /// </summary>
    void OnDisable()
    {
        SetCargo(0.0f);
    }
}
