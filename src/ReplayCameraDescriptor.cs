using UnityEngine;

/// <summary>The camera that a replay moves, once its physics are gone.</summary>
public class ReplayCameraDescriptor : MonoBehaviour
{
}
