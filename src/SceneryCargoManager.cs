/*
 * Gathers unload zones and relays their cargo changes through a single OnUnloaded event. Service
 * initialization picks up the zones already in the scene, and
 * AddedInstructorUnloadZoneContainerToSIM adds later ones; both go through AddUnloadZone. Dispose
 * unsubscribes from every zone still alive and empties the list.
 */
using System.Collections.Generic;
using TellaDor.Services;
using TellaDor.SimulatorModes;
using TrainingSystem.MonoBehaviours;
using UnityEngine;
using VehicleDynamics;

/// <summary>The scene's unload zones, beside the terrain service: tells when cargo is unloaded in any of them.</summary>
public class SceneryCargoManager : MonoBehaviour, ISceneryCargoManager
{
    private readonly List<UnloadZoneContainer> _unloadZones = new List<UnloadZoneContainer>();

    public event UnloadZoneContainer.CargoVariationInZone OnUnloaded;

    public void InitializedByService(IDeformableTerrainsOperationsService terrainService, INetworkMessageService netMessageService, IVehicleService vehicleService,
        bool isSimulator, Mode simulatorMode, ITrainingManagerSceneService trainingManager = null)
    {
        // FindObjectsOfType returns only active loaded objects, so zones that are inactive at this
        // point are not picked up.
        foreach (UnloadZoneContainer unloadZone in FindObjectsOfType<UnloadZoneContainer>())
        {
            AddUnloadZone(unloadZone);
        }
    }

    public void AddedInstructorUnloadZoneContainerToSIM(UnloadZoneContainer unloadZone)
    {
        AddUnloadZone(unloadZone);
    }

    public void CleanNullUnloadZones()
    {
        // Unity's overloaded equality makes destroyed zones compare equal to null, so they are
        // removed here.
        _unloadZones.RemoveAll(unloadZone => unloadZone == null);
    }

    public void Dispose()
    {
        foreach (UnloadZoneContainer unloadZone in _unloadZones)
        {
            if (unloadZone != null)
            {
                unloadZone.OnCargoVariationInZone -= Unloaded;
            }
        }
        _unloadZones.Clear();
    }

    private void AddUnloadZone(UnloadZoneContainer unloadZone)
    {
        // Adding a zone twice would raise OnUnloaded twice for each change, so repeats are
        // ignored.
        if (_unloadZones.Contains(unloadZone))
        {
            return;
        }
        unloadZone.OnCargoVariationInZone += Unloaded;
        _unloadZones.Add(unloadZone);
    }

    private void Unloaded(float addedCargo, UnloadZoneContainer unloadZone)
    {
        OnUnloaded?.Invoke(addedCargo, unloadZone);
    }
}
