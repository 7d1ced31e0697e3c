/*
 * Descriptor that HScreen passes to a dashboard component on the same object, holding its gear,
 * retarder, rpm and velocity texts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HDES_IG_BasicDashboard : MonoBehaviour, IHComponentDescriptor
    {
        public Text gears;
        public Text littleGear;
        public Text retarder;
        public Text rpm;
        public Text velocity;
    }
}
