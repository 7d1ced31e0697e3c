using UnityEngine;

/// <summary>The animators of a tracked vehicle's tracks.</summary>
public class TracksDescriptor : MonoBehaviour
{
    public Animator leftTrack;
    public Animator rightTrack;
}
