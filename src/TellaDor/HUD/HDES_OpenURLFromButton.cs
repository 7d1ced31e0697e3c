using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>A button that opens the address a setting names, if another setting makes it available.</summary>
    public class HDES_OpenURLFromButton : MonoBehaviour, IHComponentDescriptor
    {
        public string AvailabilityConfigKey;
        public string URLConfigKey;
        public Button button;
    }
}
