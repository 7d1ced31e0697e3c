/*
 * Tracks whether a shovel is touching any height field by registering AGX contact and separation
 * callbacks over a list of components. Dependency injection calls Init, which seeds the list with
 * the shovel and subscribes to the terrain service's ready event. When that event fires, the
 * service's height fields are appended and the callbacks are registered for the whole list. In
 * scenes whose name contains "test_scene", Start also registers the callbacks against the
 * serialized array. inContact is a single flag that any contact sets and any separation clears.
 */
using System;
using System.Collections.Generic;
using AGXUnity;
using AGXUnity.Collide;
using TellaDor.Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

public class AGXCollisionWithHeightField : MonoBehaviour
{
    [SerializeField]
    private ScriptComponent[] objectToCheckCollision;

    public ScriptComponent shovel;
    public bool inContact;

    private IDeformableTerrainsOperationsService _deformableMeshesOperations;

    private List<ScriptComponent> components;

    protected void Start()
    {
        if (SceneManager.GetActiveScene().name.Contains("test_scene"))
        {
            Simulation.Instance.ContactCallbacks.OnContact(OnContact, objectToCheckCollision);
            Simulation.Instance.ContactCallbacks.OnSeparation(OnSeparation, objectToCheckCollision);
        }
    }

    private void InitContact()
    {
        Simulation.Instance.ContactCallbacks.OnContact(OnContact, components.ToArray());
        Simulation.Instance.ContactCallbacks.OnSeparation(OnSeparation, components.ToArray());
    }

    [Inject]
    private void Init(IDeformableTerrainsOperationsService deformableMeshesOperations)
    {

        InitList();

        _deformableMeshesOperations = deformableMeshesOperations;
        _deformableMeshesOperations.OnServiceReady += OnDeformableMeshesOperationsServiceReady;

    }

    private void OnDeformableMeshesOperationsServiceReady(IService service)
    {
        // Unsubscribing first means a later ready event cannot append the height fields again or
        // register a second set of callbacks.
        _deformableMeshesOperations.OnServiceReady -= OnDeformableMeshesOperationsServiceReady;
        FillList(_deformableMeshesOperations.GetHeightFields());
        InitContact();
    }


    public virtual bool OnContact(ref ContactData contactData)
    {

        inContact = true;
        // Returning false reports that the contact data was not changed.
        return false;
    }

    public virtual void OnSeparation(SeparationData separationData)
    {
        // Any one separation clears the flag, even if another pair in the list is still touching.
        inContact = false;
    }

    private void InitList()
    {
        components = new List<ScriptComponent>();
        // The shovel is always the first entry, so every registered callback involves it or a
        // height field.
        components.Add(shovel);
    }

    private void FillList(List<HeightField> lista)
    {
        // With no height fields the list holds only the shovel, and InitContact still registers
        // the callbacks with it.
        if (lista == null)
            return;

        foreach (HeightField heightField in lista)
        {
            components.Add(heightField);
        }
    }
}
