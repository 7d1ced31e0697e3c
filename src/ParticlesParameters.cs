/*
 * Data asset, created from the editor's asset menu, holding one float.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ParticlesParameters", menuName = "ScriptableObject/ParticlesParameters", order = 1)]
public class ParticlesParameters : ScriptableObject
{
    public float particleWeight;
}
