/*
 * Data asset, created from the editor's asset menu, holding two float load settings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShovelLoadParameters", menuName = "ScriptableObject/ShovelLoadParameters", order = 1)]
public class ShovelLoadParameters : ScriptableObject
{
    public float maxLoadWeight;
    public float maxLoadPercentToCut;
}
