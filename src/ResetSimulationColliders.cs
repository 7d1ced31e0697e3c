/*
 * On destroy, removes the native AGX geometry of each listed object's Box collider from the
 * simulation, skipping objects that have none.
 */
using UnityEngine;

public class ResetSimulationColliders : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _colliders;

    private void OnDestroy()
    {
        for (int i = 0; i < _colliders.Length; i++)
        {
            var collider = _colliders[i].GetComponent<AGXUnity.Collide.Box>();
            if (collider != null)
            {
                AGXUnity.Simulation.Instance.Native.remove(collider.NativeGeometry);
            }
        }
    }
}
