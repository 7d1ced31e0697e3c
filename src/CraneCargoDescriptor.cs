using UnityEngine;

/// <summary>The parts of a cargo that a crane hooks: its ropes, body, hook trigger and base, and the crane's state of it.</summary>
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
    /// <summary>How high the cargo's base is above the ground.</summary>
    public float Height { get; set; }

    private void Awake()
    {
        IsInitialized = true;
    }
}
