/*
 * Reports whether the serialized objects touch any deformable terrain, and which collision group
 * tags are involved. Injection builds the component list from the serialized array and subscribes
 * to the terrain service's ready event. When that event fires, the service's deformable terrains
 * are appended and the contact and separation callbacks are registered over the combined list.
 * Each contact records the touching pair and the tag of Component1's first collision group. A
 * separation drops the pair and drops its tag only when no remaining pair carries it.
 * ContactHasTag lets other code ask whether a given tag is currently touching.
 */
using System.Collections.Generic;
using System.Linq;
using AGXUnity;
using AGXUnity.Model;
using TellaDor.Services;
using UnityEngine;
using Zenject;

public class AGXCollisionWithTerrain : MonoBehaviour
{
    //1. Objects that will be checked with collisions
    [SerializeField]
    private ScriptComponent[] objectToCheckCollision;
    public bool inContact;
    private HashSet<string> tagList;
    /// <summary>
    /// Holds one entry per touching (Component1, Component2) pair, so repeated contact callbacks
    /// for the same pair do not create duplicates.
    /// </summary>
    private HashSet<KeyValuePair<ScriptComponent, ScriptComponent>> contacts;

    private IDeformableTerrainsOperationsService _deformableMeshesOperations;

    private List<ScriptComponent> components;

    private void InitContact()
    {
        Simulation.Instance.ContactCallbacks.OnContact(OnContact, components.ToArray());
        Simulation.Instance.ContactCallbacks.OnSeparation(OnSeparation, components.ToArray());
    }

    [Inject]
    private void Init(IDeformableTerrainsOperationsService deformableMeshesOperations)
    {
        InitList();
        tagList = new HashSet<string>();
        contacts = new HashSet<KeyValuePair<ScriptComponent, ScriptComponent>>();
        _deformableMeshesOperations = deformableMeshesOperations;
        _deformableMeshesOperations.OnServiceReady += OnDeformableMeshesOperationsServiceReady;
    }

    private void OnDeformableMeshesOperationsServiceReady(IService service)
    {
        _deformableMeshesOperations.OnServiceReady -= OnDeformableMeshesOperationsServiceReady;
        FillList(_deformableMeshesOperations.GetDeformableTerrains());
        InitContact();
    }

    public virtual bool OnContact(ref ContactData contactData)
    {
        // Only Component1's tag is stored, read from the first group of the nearest
        // CollisionGroups in its parents.
        tagList.Add(contactData.Component1.GetComponentInParent<CollisionGroups>().Groups[0].Tag);
        contacts.Add(new KeyValuePair<ScriptComponent, ScriptComponent>(contactData.Component1, contactData.Component2));
        inContact = true;
        return false;
    }

    public virtual void OnSeparation(SeparationData separationData)
    {
        string tag = separationData.Component1.GetComponentInParent<CollisionGroups>().Groups[0].Tag;
        contacts.Remove(new KeyValuePair<ScriptComponent, ScriptComponent>(separationData.Component1, separationData.Component2));
        // Example: with pairs (A,T) and (B,T) where A and B are both tagged "blade", separating
        // (A,T) leaves (B,T), so "blade" stays in the set.
        if (!contacts.Any(contact => contact.Key.GetComponentInParent<CollisionGroups>().Groups[0].Tag == tag))
            tagList.Remove(tag);
        // Unlike a plain on/off flag, inContact stays true while any recorded pair remains.
        inContact = contacts.Count > 0;
    }


    public bool ListHasTag(string tag)
    {
        // Returns true as soon as the set holds the tag; with an empty set the loop does not run
        // and the result is false.
        for (int i = 0; i < tagList.Count; i++)
        {
            if (tagList.Contains(tag))
            {
                return true;
            }
        }

        return false;
    }

    public bool ContactHasTag(string tag)
    {
        // The flag is checked first, so a tag left in the set while no pair is recorded still
        // gives false.
        if (!inContact)
            return false;

        return ListHasTag(tag);
    }

    private void InitList()
    {
        components = new List<ScriptComponent>();

        // Copies the serialized objects into a list so the service's terrains can be appended
        // later by FillList.
        foreach (ScriptComponent sc in objectToCheckCollision)
        {
            components.Add(sc);
        }
    }

    private void FillList(List<DeformableTerrain> lista)
    {
        if (lista == null)
            return;

        foreach (DeformableTerrain deformableTerrain in lista)
        {
            components.Add(deformableTerrain);
        }
    }
}
