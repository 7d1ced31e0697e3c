using UnityEngine;

/// <summary>The load-weight lights of a vehicle.</summary>
public class LoadweightSystemDescriptor : MonoBehaviour
{
    public GameObject GreenLight;
    public GameObject YellowLight;
    public GameObject RedLight;
}
