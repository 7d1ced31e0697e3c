/*
 * Holds the green, yellow and red light objects of a load weight display.
 */
using UnityEngine;

public class LoadweightSystemDescriptor : MonoBehaviour
{
    public GameObject GreenLight;
    public GameObject YellowLight;
    public GameObject RedLight;
}
