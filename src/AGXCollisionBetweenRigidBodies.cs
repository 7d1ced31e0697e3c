using AGXUnity;
using UnityEngine;


/**
The aim of this script is to deal with the collision between RigidBodies. For example
between the bucket and the excavator, or the detector with the bucket and the ground
**/
public class AGXCollisionBetweenRigidBodies : MonoBehaviour
{
    //1. Objects that will be checked with collisions
    public RigidBody[] rigidBodiesToRegisterCollisionBetween;

    void Start()
    {
        // Both callbacks only fire for contacts that involve the bodies in this array.
        Simulation.Instance.ContactCallbacks.OnContact(OnContact, rigidBodiesToRegisterCollisionBetween);
        Simulation.Instance.ContactCallbacks.OnSeparation(OnSeparation, rigidBodiesToRegisterCollisionBetween);
    }
    public virtual bool OnContact(ref ContactData contactData)
    {

        // Returning false reports that the contact data was not modified.
        return false;
    }

    public virtual void OnSeparation(SeparationData separationData)
    {

    }

}
