// Stand-in for Unity's UNet (UnityEngine.Networking): the networked behaviour base.
using UnityEngine;

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour { }
}
