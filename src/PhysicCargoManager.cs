/*
 * Sums the mass of the rigidbodies whose colliders enter this object's trigger, and subtracts it
 * when they leave.
 */
using UnityEngine;

public class PhysicCargoManager : MonoBehaviour
{
    /// <summary>
    /// Tracks the bodies already counted, so a body with several colliders adds its mass once and
    /// only a counted body is subtracted.
    /// </summary>
    private readonly System.Collections.Generic.HashSet<Rigidbody> _bodies = new System.Collections.Generic.HashSet<Rigidbody>();

    protected float mass;

    protected virtual void Start()
    {
        mass = 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        // GetComponentInParent checks the collider's own object first, then its ancestors.
        Rigidbody body = other.GetComponentInParent<Rigidbody>();
        if (body != null && _bodies.Add(body))
        {
            mass += body.mass;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Rigidbody body = other.GetComponentInParent<Rigidbody>();
        if (body != null && _bodies.Remove(body))
        {
            mass -= body.mass;
        }
    }
}
