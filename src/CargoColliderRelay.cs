/*
 * Forwards this object's collision enter and exit callbacks as events, so components elsewhere can
 * react to cargo collisions.
 */
using System;
using UnityEngine;

public class CargoColliderRelay : MonoBehaviour
{
    public event Action<Collision> OnCargoCollisionEnter;
    public event Action<Collision> OnCargoCollisionExit;

    #region Unity Methods
    private void OnCollisionEnter(Collision collision)
    {
        OnCargoCollisionEnter?.Invoke(collision);
    }
    private void OnCollisionExit(Collision collision)
    {
        OnCargoCollisionExit?.Invoke(collision);
    }
    #endregion
}
