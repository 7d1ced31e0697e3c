/*
 * Stores a dumper's maximum and optimal load weights as an asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DumperLoadParameters", menuName = "ScriptableObject/DumperLoadParameters", order = 1)]
public class DumperLoadParameters : ScriptableObject
{
    public float maxLoadWeight;
    public float optimalLoadWeight;
}
