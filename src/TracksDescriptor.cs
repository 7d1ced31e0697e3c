/*
 * Holds the Animator references for the left and right tracks, assigned in the inspector.
 */
using UnityEngine;

public class TracksDescriptor : MonoBehaviour
{
    public Animator leftTrack;
    public Animator rightTrack;
}
