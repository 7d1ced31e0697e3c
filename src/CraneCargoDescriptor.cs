/*
 * Inspector references for a crane's ropes, cargo body, hook trigger and base, plus trigger colors
 * and hooked, height and readiness state.
 */
using UnityEngine;

public class CraneCargoDescriptor : MonoBehaviour
{
    public GameObject RopesGO;
    public Rigidbody CargoRigidbody;
    public Renderer HookTriggerMesh;
    public GameObject CargoTrigger;
    public Transform Base;
    public Color HookInTriggerColor = Color.green;
    public Color TriggerDefaultColor = Color.white;

    public bool IsInitialized { get; private set; }
    public bool IsHooked { get; set; }
    public float Height { get; set; }

    /// <summary>
    /// Unity calls Awake when the component wakes, so IsInitialized reads false before that.
    /// </summary>
    private void Awake()
    {
        IsInitialized = true;
    }
}
