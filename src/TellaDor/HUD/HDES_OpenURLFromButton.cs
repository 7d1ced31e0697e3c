/*
 * Descriptor holding a button and the two configuration keys named for its availability and URL.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HDES_OpenURLFromButton : MonoBehaviour, IHComponentDescriptor
    {
        public string AvailabilityConfigKey;
        public string URLConfigKey;
        public Button button;
    }
}
