/*
 * Descriptor that HScreen passes to a HUD component on the same object, exposing its speed text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HDES_GP_SpeedNumbers : MonoBehaviour, IHComponentDescriptor
    {
        public Text speedNumbers;
    }
}
