/*
 * Records which kind of terrain a detector is touching. Injection subscribes to the terrain
 * service's ready event. On that event the list is built once: the detector first, then every
 * height field, then every deformable terrain not already present. The contact and separation
 * callbacks are registered over that list. Height fields and deformable terrains are also kept in
 * separate lists. Each contact compares the touching components with those lists by name and sets
 * CurrentTerrainType. Separation leaves the value unchanged, so CurrentTerrainType keeps its last
 * value after contact ends.
 */
using System.Collections.Generic;
using AGXUnity;
using AGXUnity.Collide;
using AGXUnity.Model;
using TellaDor.Services;
using TellaDor.Services.Contracts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

public class AGXCollisionWithTerrainColliders : MonoBehaviour
{
    public ScriptComponent detector;
    [HideInInspector]
    public TerrainType CurrentTerrainType { get; set; }

    private List<ScriptComponent> components;
    List<HeightField> currentRegularTerrains = null;
    List<DeformableTerrain> currentDeformableTerrains = null;

    private IDeformableTerrainsOperationsService _deformableMeshesOperations;
    private bool _initialized = false;

    [Inject]
    private void Init(IDeformableTerrainsOperationsService deformableMeshesOperations)
    {
        _deformableMeshesOperations = deformableMeshesOperations;
        _deformableMeshesOperations.OnServiceReady += OnDeformableMeshesOperationsServiceReady;
    }

    private void OnDeformableMeshesOperationsServiceReady(IService service)
    {
        _deformableMeshesOperations.OnServiceReady -= OnDeformableMeshesOperationsServiceReady;
        // The _initialized guard, together with the unsubscribe above, keeps the list from being
        // built or the callbacks registered more than once.
        if (!_initialized)
        {
            InitList();
            FillList(_deformableMeshesOperations.GetHeightFields());
            // Height fields are added before deformable terrains, and only the deformable terrain
            // overload checks for duplicates.
            FillList(_deformableMeshesOperations.GetDeformableTerrains());
            InitContact();
            _initialized = true;
        }
    }

    private void InitContact()
    {
        Simulation.Instance.ContactCallbacks.OnContact(OnContact, components.ToArray());
        Simulation.Instance.ContactCallbacks.OnSeparation(OnSeparation, components.ToArray());
    }

    public virtual bool OnContact(ref ContactData contactData)
    {
        SetCurrentTerrainCollider(contactData.Component1, contactData.Component2);
        return false;
    }

    public virtual void OnSeparation(SeparationData separationData)
    {

    }

    private void InitList()
    {
        components = new List<ScriptComponent>();
        // The detector is always the first entry in the component list.
        components.Add(detector);
    }

    private void FillList(List<HeightField> heightFields)
    {
        if (heightFields == null)
            return;

        // The lists are created only when the service returns something, so they stay null when it
        // returns null.
        if (currentRegularTerrains == null)
            currentRegularTerrains = new List<HeightField>();

        foreach (HeightField heightField in heightFields)
        {
            components.Add(heightField);
            currentRegularTerrains.Add(heightField);
        }
    }

    private void FillList(List<DeformableTerrain> deformableTerrains)
    {
        if (deformableTerrains == null)
            return;

        if (currentDeformableTerrains == null)
            currentDeformableTerrains = new List<DeformableTerrain>();

        foreach (DeformableTerrain deformableTerrain in deformableTerrains)
        {
            // Skipping entries already present avoids registering the same terrain twice in the
            // callback list.
            if (!components.Contains(deformableTerrain))
                components.Add(deformableTerrain);

            // The terrain is recorded for type lookup even when it was already in the component
            // list.
            currentDeformableTerrains.Add(deformableTerrain);
        }
    }

    /// <summary>
    /// Matches by GameObject name, not by reference, so any component whose name equals a recorded
    /// terrain's name counts as that terrain.
    /// </summary>
    private void SetCurrentTerrainCollider(ScriptComponent component1, ScriptComponent component2)
    {
        // Height fields are tested first, so a name found in both lists gives REGULAR_TERRAIN.
        // Either side of the contact may be the terrain.
        if (currentRegularTerrains.Exists(hf => hf.name == component1.name) || currentRegularTerrains.Exists(hf => hf.name == component2.name))
        {
            CurrentTerrainType = TerrainType.REGULAR_TERRAIN;
            return;
        }

        if (currentDeformableTerrains.Exists(dt => dt.name == component1.name) || currentDeformableTerrains.Exists(dt => dt.name == component2.name))
        {
            CurrentTerrainType = TerrainType.DEFORMABLE_TERRAIN;
            return;
        }

        // Reached when neither component's name matches a recorded terrain, such as a contact
        // between the detector and another body.
        CurrentTerrainType = TerrainType.NONE;
    }

}
