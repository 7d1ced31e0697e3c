/*
 * An empty MonoBehaviour with no members, so it adds no behaviour to its GameObject.
 */
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayServicesDescriptor : MonoBehaviour
    {
    }
}
